/*
 * Configures an AutoMapper profile that turns a ListClinicalNoteType into a ClinicalNoteTypeDto,
 * taking Id from ClinicalNoteTypeUid and Name from Name.
 */
using AppService.Core.Models.Common;
using cyviRix.Prm.BusinessObject;
using Neo.Core;

namespace cyviRix.FrameworkBO.FND.Documents
{
    public class FndClinicalNoteTypeMapper : AutoMapper.Profile
    {
        public FndClinicalNoteTypeMapper()
        {
            CreateMap<ListClinicalNoteType, ClinicalNoteTypeDto>()
                .ForMember(d => d.Id, o => { o.MapFrom(s => s.ClinicalNoteTypeUid); })
                .ForMember(d => d.Name, o => { o.MapFrom(s => s.Name); });
        }
    }
}
