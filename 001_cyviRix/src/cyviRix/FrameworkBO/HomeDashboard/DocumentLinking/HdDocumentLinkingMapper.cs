/*
 * Defines an AutoMapper profile that maps DocumentLinkingDesktop objects to
 * DocumentLinkingFolderDetailDto objects.
 */
using AppService.Core.Models.HomeDashboard.DocumentLinking;
using AutoMapper;
using cyviRix.Prm.BusinessObject;

namespace cyviRix.FrameworkBO.HomeDashboard.DocumentLinking
{
    public class HdDocumentLinkingMapper : Profile
    {
        public HdDocumentLinkingMapper()
        {
            // Only the folder type id needs an explicit rule because its source property name
            // differs; the other members map by matching names.
            CreateMap<DocumentLinkingDesktop, DocumentLinkingFolderDetailDto>()
                   .ForMember(d => d.DocumentLinkingFolderTypeId, o => o.MapFrom(s => s.DocumentLinkingFolderTypeUid));
        }
    }
}
