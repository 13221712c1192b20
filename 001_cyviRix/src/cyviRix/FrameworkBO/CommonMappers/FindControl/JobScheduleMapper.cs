/*
 * Translates scheduled-job data in both directions between the FindControl DTOs and the
 * JobSchedule business object as an AutoMapper profile. Going into JobSchedule, the key, audit,
 * error, server, action and navigation members are skipped, and after the plain members are copied
 * the entity's SetRepeatInterval is run. Going out to a DTO, the entity's ParseRepeatInterval is
 * run first, so it has run before any member is read. Scheduled reports add a four-field
 * method-parameter object that is packed on the way in and unpacked on the way out.
 */
using AppService.Core.Models.FindControl;
using AutoMapper;
using cyviRix.Prm.BusinessObject;

namespace cyviRix.FrameworkBO.CommonMappers.FindControl
{
    public class JobScheduleMapper: Profile
    {
        public JobScheduleMapper()
        {
            // DisableCtorValidation stops AutoMapper's configuration validation from checking the
            // JobSchedule constructor. Each Ignore below keeps that member out of the copy, so a
            // mapping onto an existing entity leaves it unchanged, and keeps it out of the
            // unmapped-member check.
            CreateMap<FcJobScheduleDto, JobSchedule>()
                .DisableCtorValidation()

                .ForMember(x => x.JobScheduleUid, o => o.Ignore())
                
                .ForMember(x => x.JobRestart, o => o.Ignore())
                .ForMember(x => x.LastModifiedByUid, o => o.Ignore())
                .ForMember(x => x.LastModifiedDate, o => o.Ignore())
                .ForMember(x => x.LastErrorDate, o => o.Ignore())
                .ForMember(x => x.LastErrorDateNull, o => o.Ignore())
                .ForMember(x => x.JobServer, o => o.Ignore())
                .ForMember(x => x.ActionAQN, o => o.Ignore())

                /* Navigational and auxiliary properties. Natural candidates for ignored members */
                .ForMember(x => x.Job, o => o.Ignore())
                .ForMember(x => x.JobPreferred, o => o.Ignore())
                .ForMember(x => x.JobScheduleTimeBase, o => o.Ignore())
                .ForMember(x => x.JobScheduleTimeBasePreferred, o => o.Ignore())
                .ForMember(x => x.JobHistoryJobSchedule, o => o.Ignore())
                .ForMember(x => x.ListFilterJobSchedule, o => o.Ignore())
                .ForMember(x => x.Row, o => o.Ignore())
                .ForMember(x => x.PrimaryKeyValues, o => o.Ignore())
                .ForMember(x => x.PrimaryKeyColumns, o => o.Ignore())
                .AfterMap((src, dest) =>
                {
                    // Runs only after every mapped member is set, so SetRepeatInterval works on
                    // the values copied from the DTO.
                    dest.SetRepeatInterval();
                });

            // BeforeMap calls a method on the source entity, not the DTO, so mapping to a DTO also
            // changes the JobSchedule that is passed in. Id takes its value from JobScheduleUid.
            CreateMap<JobSchedule, FcJobScheduleDto>()
                .BeforeMap((src, dest) => { src.ParseRepeatInterval(); })
                .ForMember(d => d.Id, o => o.MapFrom(j => j.JobScheduleUid));

            // This map ignores the same entity members as the FcJobScheduleDto map. Both lists
            // need the same change whenever JobSchedule gains a member that must not be copied.
            CreateMap<FcScheduledReportDto, JobSchedule>()
                .DisableCtorValidation()

                .ForMember(x => x.JobScheduleUid, o => o.Ignore())

                .ForMember(x => x.JobRestart, o => o.Ignore())
                .ForMember(x => x.LastModifiedByUid, o => o.Ignore())
                .ForMember(x => x.LastModifiedDate, o => o.Ignore())
                .ForMember(x => x.LastErrorDate, o => o.Ignore())
                .ForMember(x => x.LastErrorDateNull, o => o.Ignore())
                .ForMember(x => x.JobServer, o => o.Ignore())
                .ForMember(x => x.ActionAQN, o => o.Ignore())
                /* Navigational and auxiliary properties. Natural candidates for ignored members */
                .ForMember(x => x.Job, o => o.Ignore())
                .ForMember(x => x.JobPreferred, o => o.Ignore())
                .ForMember(x => x.JobScheduleTimeBase, o => o.Ignore())
                .ForMember(x => x.JobScheduleTimeBasePreferred, o => o.Ignore())
                .ForMember(x => x.JobHistoryJobSchedule, o => o.Ignore())
                .ForMember(x => x.ListFilterJobSchedule, o => o.Ignore())
                .ForMember(x => x.Row, o => o.Ignore())
                .ForMember(x => x.PrimaryKeyValues, o => o.Ignore())
                .ForMember(x => x.PrimaryKeyColumns, o => o.Ignore())
                .AfterMap((src, dest) =>
                {
                    // The four MethodParams DTO fields are grouped into one object and passed to
                    // the entity in a single call.
                    dest.SetMethodParamsForScheduledReport(new ScheduledReportMethodParamsObject
                    {
                        ReportUid = src.MethodParamsReportUid,
                        UiFilterUid = src.MethodParamsUiFilterUid,
                        RecipientUids = src.MethodParamsRecipientUids,
                        OutputFormType = src.MethodParamsOutputFormType
                    });
                })
                .AfterMap((src, dest) =>
                {
                    // AfterMap actions run in the order they are registered, so the method
                    // parameters are set before SetRepeatInterval runs.
                    dest.SetRepeatInterval();
                });

            // The four MethodParams members are ignored here because ParseMethodParams fills them
            // after the mapping ends.
            CreateMap<JobSchedule, FcScheduledReportDto>()
                .BeforeMap((src, dest) => { src.ParseRepeatInterval(); })
                .ForMember(x => x.MethodParamsReportUid, o => o.Ignore())
                .ForMember(x => x.MethodParamsUiFilterUid, o => o.Ignore())
                .ForMember(x => x.MethodParamsRecipientUids, o => o.Ignore())
                .ForMember(x => x.MethodParamsOutputFormType, o => o.Ignore())
                .ForMember(d => d.Id, o => o.MapFrom(j => j.JobScheduleUid))
                .AfterMap((src, dest) =>
                {
                    // Receives the source entity and is called after Id and the other members are
                    // already copied.
                    dest.ParseMethodParams(src);
                });

            // Copies the shared members from one DTO to the other and leaves the four
            // report-parameter members at their existing values.
            CreateMap<FcJobScheduleDto, FcScheduledReportDto>()
                .ForMember(x => x.MethodParamsReportUid, o => o.Ignore())
                .ForMember(x => x.MethodParamsUiFilterUid, o => o.Ignore())
                .ForMember(x => x.MethodParamsRecipientUids, o => o.Ignore())
                .ForMember(x => x.MethodParamsOutputFormType, o => o.Ignore());
        }
    }
}
