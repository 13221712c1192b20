/*
 * Maps a ChargeCaptureCommandDto and its nested diagnosis and procedure entries into a
 * ChargeCaptureDto. The top-level map takes its id and patient from the two private helpers and
 * derives IsSuperbill from the provider.
 */
namespace cyviRix.FrameworkBO.CommonMappers.Superbills
{
    using System;
    using AutoMapper;
    using AppService.Core.Models.Superbills;

    public class ChargeCaptureMapper : Profile
    {
        public ChargeCaptureMapper()
        {
            CreateMap<ChargeCaptureCommandDto.ChargeCaptureDiagnosis, ChargeCaptureDto.ChargeCaptureDiagnosisDto>()
                .ForMember(d => d.Name, o => o.MapFrom(s => s.Description));

            CreateMap<ChargeCaptureCommandDto.ChargeCaptureProcedure, ChargeCaptureDto.ChargeCaptureProcedureDto>()
                .ForMember(d => d.Name, o => o.Ignore());

            // Ignored members keep their default values, and Procedures stays unset even though a
            // procedure element map is declared above.
            CreateMap<ChargeCaptureCommandDto, ChargeCaptureDto>()
                .ForMember(d => d.ChargeCaptureId, o => o.MapFrom(s => this.GetChargeCaptureId(s)))
                .ForMember(d => d.ExternalId, o => o.Ignore())
                .ForMember(d => d.IsHistory, o => o.Ignore())
                .ForMember(d => d.IsInvalid, o => o.Ignore())
                .ForMember(d => d.IsSuperbill, o => o.MapFrom(s => s.ProviderId == Guid.Empty || s.IsSuperbill))
                .ForMember(d => d.Patient, o => o.MapFrom(s => this.GetChargeCapturePatient(s)))
                .ForMember(d => d.Procedures, o => o.Ignore())
                .ForMember(d => d.SessionSupport, o => o.Ignore())
            ;
        }

        /// <summary>
        /// Keeps a supplied non-empty id and otherwise creates a new one, so mapping the same
        /// command without an id twice yields two different ids.
        /// </summary>
        private Guid GetChargeCaptureId(ChargeCaptureCommandDto command)
        {
            if (command.ChargeCaptureId != null && command.ChargeCaptureId != Guid.Empty)
            {
                return command.ChargeCaptureId.Value;
            }

            return Guid.NewGuid();
        }

        private ChargeCaptureDto.PatientDto GetChargeCapturePatient(ChargeCaptureCommandDto command)
        {
            return new ChargeCaptureDto.PatientDto
            {
                Id = command.PatientId
            };
        }
    }
}
