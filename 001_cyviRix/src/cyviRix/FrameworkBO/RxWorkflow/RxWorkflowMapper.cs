/*
 * An AutoMapper profile that maps rows of ViewRxWorkflowQueue2 both to a queue-level DTO and to an
 * item-level DTO. Uid columns are renamed to the matching Id members, and members marked Ignore
 * are not filled by this mapping.
 */
using AppService.Core.Models.RxWorkflow;
using AutoMapper;
using cyviRix.Prm.BusinessObject;

namespace cyviRix.FrameworkBO.RxWorkflow
{
    public class RxWorkflowMapper : Profile
    {
        public RxWorkflowMapper()
        {
            // The queue DTO maps the patient and provider ids explicitly here. Its aggregate
            // members, such as counts, the item list and the oldest queued time, are ignored, so
            // AutoMapper's configuration validation does not report them as unmapped.
            CreateMap<ViewRxWorkflowQueue2, RxWorkflowQueueDto>()
                .ForMember(d => d.ContainsEPCSItems, o => o.Ignore())
                .ForMember(d => d.PatientId, o => o.MapFrom(s => s.PatientUid))
                .ForMember(d => d.ProviderId, o => o.MapFrom(s => s.ProviderUid))
                .ForMember(d => d.PatientAge, o => o.Ignore())
                .ForMember(d => d.PatientDisplayName, o => o.Ignore())
                .ForMember(d => d.AreQueuedItemsCollapsed, o => o.Ignore())
                .ForMember(d => d.OldestRxWorkflowQueuedDateTime, o => o.Ignore())
                .ForMember(d => d.RxWorkflowQueueItems, o => o.Ignore())
                .ForMember(d => d.TotalNumberOfPrescriptions, o => o.Ignore())
                .ForMember(d => d.TotalNumberOfPrescriptionsReadyToPrescribe, o => o.Ignore())
                .ForMember(d => d.IsRequestOriginallyUnmatched, o => o.Ignore());

            // The same view row type also produces queue items, so one row shape serves both
            // levels.
            CreateMap<ViewRxWorkflowQueue2, RxWorkflowQueueItemDto>()
                .ForMember(d => d.MedicationSigId, o => o.MapFrom(s => s.MedicationSIGUid))
                .ForMember(d => d.VisitId, o => o.MapFrom(s => s.VisitUid))
                .ForMember(d => d.ProviderId, o => o.MapFrom(s => s.ProviderUid))
                .ForMember(d => d.RxWorkflowStatusId, o => o.MapFrom(s => s.RxWorkflowStatusUid))
                .ForMember(d => d.Medid, o => o.MapFrom(s => s.FdbMedid))
                .ForMember(d => d.ServiceSiteId, o => o.MapFrom(s => s.ServiceSiteUid))
                .ForMember(d => d.IsEPCS, o => o.MapFrom(s => s.DEAScheduleNull.HasValue ? s.DEASchedule > 0 : false))
                .ForMember(d => d.SupervisingProviderId, o => o.MapFrom(s => s.SupervisingProviderUid));
        }
    }
}
