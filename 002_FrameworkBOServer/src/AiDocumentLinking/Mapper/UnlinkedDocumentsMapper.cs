/*
 * Configures an AutoMapper profile that turns an UnlinkedDocument into an UnlinkedDocumentsDto,
 * copying each source Uid property into the matching Id property of the DTO, while other members
 * follow AutoMapper's usual name matching.
 */
using AutoMapper;
using FrameworkBO.Server.AiDocumentLinking.Models;
using cyviRix.Prm.BusinessObject;

namespace FrameworkBO.Server.AiDocumentLinking.Mapper
{

    public class UnlinkedDocumentsMapper : Profile
    {
        public UnlinkedDocumentsMapper()
        {
            CreateMap<UnlinkedDocument, UnlinkedDocumentsDto>()
                .ForMember(x => x.DocumentId, o => o.MapFrom(s => s.AttachmentUid))
                .ForMember(x => x.DocumentLinkingFolderTypeId, o => o.MapFrom(s => s.DocumentLinkingFolderTypeUid))
                .ForMember(x => x.UnlinkedDocumentId, o => o.MapFrom(s => s.UnlinkedDocumentUid));
        }
    }
}
