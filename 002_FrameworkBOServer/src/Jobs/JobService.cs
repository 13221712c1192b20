/*
 * Loads one job by Uid, maps it and its schedules to DTOs, and returns them as a JobComposite
 * whose IsActive combines the job and schedule inactive flags. When no job matches, null is
 * returned instead of a composite.
 */
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.Repositories.Models;
using cyviRix.Prm.BusinessObject;
using System;
using System.Linq;
using FrameworkBO.Server.Repositories.Jobs;

namespace FrameworkBO.Server.Jobs
{
    public class JobService : IJobService
    {
        private readonly IAppServerDbContext _appServerDbContext;

        public JobService(IAppServerDbContext appServerDbContext)
        {
            _appServerDbContext = appServerDbContext;
        }

        public JobComposite Read(Guid jobUid)
        {
            // Mapping runs inside the using, so job.JobScheduleJob is read while the object
            // context is still open.
            using (var objectContext = _appServerDbContext.GetDefaultObjectContext(nameof(JobService) + ".Read"))
            {
                var job = new ListJobFactory(objectContext).FindObject(jobUid);
                if (job == null)
                {
                    return null;
                }

                var jobDto = JobRepository.Map(job);
                
                var jobSchedules = job.JobScheduleJob
                    .Select(js => JobScheduleRepository.Map(js))
                    .ToArray();

                return new JobComposite(jobDto, jobSchedules);
            }
        }
    }

    public class JobComposite
    {
        public JobComposite(JobDto job, JobScheduleDto[] jobSchedules)
        {
            Job = job;
            // A null schedule array is replaced by an empty one, so JobSchedules is never null and
            // IsActive can read Length safely.
            JobSchedules = jobSchedules != null ? jobSchedules : new JobScheduleDto[0];
        }

        public JobDto Job { get; }
        public JobScheduleDto[] JobSchedules { get; }
        
        /// <summary>
        /// Example: a job not flagged Inactive with schedules [inactive, active] is active, while
        /// [inactive, inactive] or no schedules make it inactive. A null Job or a Job flagged
        /// Inactive is always inactive.
        /// </summary>
        public bool IsActive
        {
            get
            {
                if (Job == null || JobSchedules.Length == 0)
                {
                    return false;
                }

                if (Job.Inactive)
                {
                    return false;
                }

                // If job is not set to inactive, but all schedules are set to inactive, then the job is
                // in fact inactive, and must return false.
                if (JobSchedules.Where(js => js.Inactive == false).Count() == 0)
                {
                    return false;
                }

                return true;
            }
        }
    }
}
