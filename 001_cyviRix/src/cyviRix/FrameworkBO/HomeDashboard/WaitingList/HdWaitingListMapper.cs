/*
 * Registers two AutoMapper maps from the flat waiting-list view row. One builds a priority DTO
 * from the row's priority columns. The other builds a detail DTO: it renames the ids and contact
 * fields, and sends the appointment and patient ids and the birth and start dates through the
 * GuidToNull and MinDateToNull converters. The detail map fills its Priority member from the whole
 * row, so the priority object comes from the same row as the detail.
 */
using AppService.Core.Models.HomeDashboard.WaitingList;
using cyviRix.FrameworkBO.Mappers.ValueConverters;
using Prm_bo = cyviRix.Prm.BusinessObject;

namespace cyviRix.FrameworkBO.HomeDashboard.WaitingList
{
    public class HdWaitingListMapper : AutoMapper.Profile
    {
        public HdWaitingListMapper()
        {
            this.CreateMap<Prm_bo.ViewFindWaitingListDetail, WaitingListPriorityDto>()
                .ForMember(d => d.Id, o => o.MapFrom(s => s.WaitingListPriorityUid))
                .ForMember(d => d.Name, o => o.MapFrom(s => s.PriorityDescription))
                .ForMember(d => d.Priority, o => o.MapFrom(s => s.Priority))
                .ForMember(d => d.Color, o => o.MapFrom(s => s.Color));

            CreateMap<Prm_bo.ViewFindWaitingListDetail, WaitingListDetailDto>()
                .ForMember(d => d.WaitingListDetailId, o => o.MapFrom(s => s.WaitingListDetailUid))
                .ForMember(d => d.AppointmentId, o => o.ConvertUsing(new GuidToNull(), s => s.AppointmentUid))
                .ForMember(d => d.PatientDOB, o => o.ConvertUsing(new MinDateToNull(), s => s.PatientDOB))
                .ForMember(d => d.PatientId, o => o.ConvertUsing(new GuidToNull(), s => s.PatientUid))
                .ForMember(d => d.RenderingProviderName, o => o.MapFrom(s => s.ProviderName))
                .ForMember(d => d.ServiceSiteName, o => o.MapFrom(s => s.ServiceSiteName))
                .ForMember(d => d.StartDateTime, o => o.ConvertUsing(new MinDateToNull(), s => s.StartDateTime))
                .ForMember(d => d.PhoneNumber, o => o.MapFrom(s => s.PreferredContactPhoneNumber))
                .ForMember(d => d.GenderInitial, o => o.MapFrom(s => s.Gender))
                .ForMember(d => d.ProviderId, o => o.MapFrom(s => s.ProviderUid))
                .ForMember(d => d.ServiceSiteId, o => o.MapFrom(s => s.ServiceSiteUid))
                .ForMember(d => d.MRN, o => o.MapFrom(s => s.MedicalRecordNumber))
                .ForMember(d => d.Priority, o => o.MapFrom(s => s));
        }
    }
}
