/*
 * Defines AutoMapper maps that turn condition list rows and patient-search rows into ConditionDto,
 * taking Id from the condition key and passing the integer colour through CustomColorConverter.
 */
using System;
using cyviRix.Prm.BusinessObject;
using AppService.Core.Models.Common;
using AppService.Core.Utilities;
using AutoMapper;

namespace cyviRix.FrameworkBO.CommonMappers {
    public class PatientConditionMapper : Profile {
        public PatientConditionMapper() {
            CreateMap<ListPatientCondition, ConditionDto>()
                .ForMember(d => d.Id, o => o.MapFrom(s => s.PatientConditionUid))
                .ForMember(d => d.Color, o => o.MapFrom(s => CustomColorConverter.ConvertFromIntegerToRGBAString(s.Color)));

            CreateMap<ViewFindPatient, ConditionDto>()
                .ForMember(d => d.Id, o => o.MapFrom(s => s.PatientConditionUid))
                .ForMember(d => d.Name, o => o.MapFrom(s => s.PatientCondition))
                .ForMember(d => d.Color, o => o.MapFrom(s => CustomColorConverter.ConvertFromIntegerToRGBAString(s.PatientConditionColor)))
                .ConstructUsing((s, c) => s.PatientConditionUid == Guid.Empty ? null : new ConditionDto())
                .ForAllMembers(o => o.PreCondition((s, d, c) => d != null));
        }
    }
}
