/*
 * AutoMapper profile that maps ChargeCapture to ChargeCaptureDto, taking Id from ChargeCaptureUid
 * and setting IsSubmitted unless IsOpenNull has a value and IsOpen is true.
 */
using AppService.Core.Models.Appointments;
using AutoMapper;
using cyviRix.Prm.BusinessObject;

namespace cyviRix.FrameworkBO.Appointments
{
    public class AppointmentMapper : Profile
    {
        public AppointmentMapper()
        {
            CreateMap<ChargeCapture, ChargeCaptureDto>()
                .ForMember(d => d.Id, o => o.MapFrom(s => s.ChargeCaptureUid))
                .ForMember(d=>d.IsSubmitted,o=>o.MapFrom(s=>!s.IsOpenNull.HasValue || !s.IsOpen));
        }
    }
}
