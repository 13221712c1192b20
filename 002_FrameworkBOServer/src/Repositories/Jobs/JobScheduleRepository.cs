/*
 * Reads job schedules by uid and marks them inactive, exposing them as JobScheduleDto. The context
 * source comes from RepositoryBase through AppServerDbContext, and each method opens and disposes
 * its own named context.
 */
using System;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.Repositories;
using cyviRix.FrameworkBO.Repositories.Interfaces;
using cyviRix.FrameworkBO.Repositories.Models;
using cyviRix.Prm.BusinessObject;

namespace FrameworkBO.Server.Repositories.Jobs
{
    public class JobScheduleRepository : RepositoryBase, IJobScheduleRepository
    {
        public JobScheduleRepository(IAppServerDbContext appServerDbContext)
            : base(appServerDbContext)
        {
        }

        public JobScheduleDto Read(Guid jobScheduleUid)
        {
            using (var objectContext = AppServerDbContext.GetDefaultObjectContext($"{nameof(JobScheduleRepository)}.{nameof(Read)}"))
            {
                var jobSchedule = new JobScheduleFactory(objectContext).FindObject(jobScheduleUid);

                return jobSchedule == null ? null : Map(jobSchedule);
            }
        }

        public void SetInactive(Guid jobScheduleUid)
        {
            using (var objectContext = AppServerDbContext.GetDefaultObjectContext($"{nameof(JobScheduleRepository)}.{nameof(SetInactive)}"))
            {
                var jobSchedule = new JobScheduleFactory(objectContext).FindObject(jobScheduleUid);

                // An unknown uid is not an error: the method returns without saving anything.
                if (jobSchedule == null)
                    return;

                jobSchedule.Inactive = true;
                objectContext.SaveChanges();
            }
        }

        /// <summary>
        /// Public and static, so schedules loaded elsewhere can be mapped without a repository.
        /// Only the uid, name and Inactive flag are copied.
        /// </summary>
        public static JobScheduleDto Map(JobSchedule jobSchedule)
        {
            return new JobScheduleDto
            {
                JobScheduleUid = jobSchedule.JobScheduleUid,
                Name = jobSchedule.Name,
                Inactive = jobSchedule.Inactive,
            };
        }
    }
}
