using AppService.Core.Models.Common;
using AutoMapper;
using cyviRix.Prm.BusinessObject;

namespace cyviRix.FrameworkBO.CommonMappers
{
    /// <summary>
    /// Clinic Note Type field maaper between BO and DTOs
    /// </summary>
    public class ClinicalNoteTypeMapper : Profile
    {
        /// <summary>
        /// Uid and ExternalID differ in name from the DTO members, so they are mapped explicitly.
        /// </summary>
        public ClinicalNoteTypeMapper()
        {
            this.CreateMap<ListClinicalNoteType, ClinicalNoteTypeDto>()
                .ForMember(d => d.Id, o => o.MapFrom(s => s.Uid))
                .ForMember(d => d.ExternalId, o => o.MapFrom(s => s.ExternalID));
        }
    }
}
