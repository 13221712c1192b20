/*
 * AutoMapper profile that defines how a business-object visit note summary becomes the
 * VisitNoteSummaryDto that the appointment queue service attaches to each appointment detail.
 */
using AutoMapper;
using FluentValidation;
using cyviRix.Prm.BusinessObject;
using AppService.Core.Models.Appointments;
using AppService.Core.Models.Providers;

namespace cyviRix.FrameworkBO.AppointmentQueue
{
    public class VisitNoteSummary : Profile
    {
        public VisitNoteSummary()
        {
            // Source members ending in Uid go to destination members ending in Id; the other
            // members are listed explicitly under the same names.
            CreateMap<cyviRix.Prm.BusinessObject.VisitNoteSummary, AppService.Core.Models.Appointments.VisitNoteSummaryDto>()
                .ForMember(d => d.AppointmentId, o => o.MapFrom(s => s.AppointmentUid))
                .ForMember(d => d.ClinicalNoteType, o => o.MapFrom(s => s.ClinicalNoteType))
                .ForMember(d => d.ClinicalNoteTypeId, o => o.MapFrom(s => s.ClinicalNoteTypeUid))
                .ForMember(d => d.IsCompleted, o => o.MapFrom(s => s.IsCompleted))
                .ForMember(d => d.PatientId, o => o.MapFrom(s => s.PatientUid))
                .ForMember(d => d.PatientName, o => o.MapFrom(s => s.PatientName))
                .ForMember(d => d.VisitId, o => o.MapFrom(s => s.VisitUid))
                .ForMember(d => d.VisitDate, o => o.MapFrom(s => s.VisitDate));
        }
    }
}
