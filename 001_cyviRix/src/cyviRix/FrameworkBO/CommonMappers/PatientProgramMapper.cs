/*
 * Registers two AutoMapper maps that build a PatientProgramDto, either from a ListPatientProgram
 * or from a RelPatientProgram. A RelPatientProgram takes its Name and ExternalId from its linked
 * PatientProgram, and both maps take Id from PatientProgramUid.
 */
using AutoMapper;

using cyviRix.Prm.BusinessObject;

using AppService.Core.Models.Common;
using AppService.Frameworks.Core.Extensions;

namespace cyviRix.FrameworkBO.CommonMappers
{
    public class PatientProgramMapper : Profile
    {
        public PatientProgramMapper()
        {
            // ExternalID and PatientProgramUid differ in name from the DTO members, so they are
            // mapped explicitly, and the remaining members rely on name matching.
            CreateMap<ListPatientProgram, PatientProgramDto>()
                .ForMember(d => d.ExternalId, o => o.MapFrom(s => s.ExternalID))
                .ForMember(d => d.Id, o => o.MapFrom(s => s.PatientProgramUid))
                ;

            CreateMap<RelPatientProgram, PatientProgramDto>()
                .ForMember(d => d.Name, o => o.MapFrom(s => s.PatientProgram.Name))
                .ForMember(d => d.ExternalId, o => o.MapFrom(s => s.PatientProgram.ExternalID))
                .ForMember(d => d.Id, o => o.MapFrom(s => s.PatientProgramUid))
                ;
        }
    }
}
