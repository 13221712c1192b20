/*
 * Reads job schedules as JobScheduleDto objects and can mark a schedule inactive. Each method
 * opens and disposes its own object context and looks up the schedule by Uid through
 * JobScheduleFactory. Read returns null for an unknown Uid, and SetInactive does nothing for one.
 */
using System;
using FrameworkBO.MobileNeo;
using cyviRix.FrameworkBO.Repositories.Interfaces;
using cyviRix.FrameworkBO.Repositories.Models;
using cyviRix.Prm.BusinessObject;
using Neo.Core;

namespace cyviRix.FrameworkBO.Repositories.Jobs
{
    public class JobScheduleRepository : RepositoryBase, IJobScheduleRepository
    {
        public JobScheduleRepository(IDBContextProvider dbContextProvider) : base(dbContextProvider)
        {
        }

        public JobScheduleDto Read(Guid jobScheduleUid)
        {
            using (ObjectContext objectContext = DBContextProvider.GetDefaultObjectContext("JobScheduleRepository.Read"))
            {
                JobScheduleFactory factory = new JobScheduleFactory(objectContext);
                JobSchedule jobSchedule = factory.FindObject(jobScheduleUid);
                return jobSchedule == null ? null : Map(jobSchedule);
            }
        }

        public void SetInactive(Guid jobScheduleUid)
        {
            using (ObjectContext objectContext = DBContextProvider.GetDefaultObjectContext("JobScheduleRepository.SetInactive"))
            {
                JobScheduleFactory factory = new JobScheduleFactory(objectContext);
                JobSchedule jobSchedule = factory.FindObject(jobScheduleUid);
                // An unknown Uid is ignored silently, so callers get no signal that nothing was
                // changed.
                if(jobSchedule == null)
                    return;

                // Only the Inactive flag is changed; a schedule that is already inactive is still
                // saved, with the same value.
                jobSchedule.Inactive = true;
                objectContext.SaveChanges(true, 30);
            }
        }

        /// <summary>
        /// The DTO's JobScheduleUid is filled from the schedule's own key.
        /// </summary>
        static JobScheduleDto Map(JobSchedule jobSchedule)
        {
            // Name and Inactive are copied as they stand, so a schedule disabled by SetInactive
            // reads back with Inactive true.
            return new JobScheduleDto
            {
                JobScheduleUid = jobSchedule.JobScheduleUid,
                Name = jobSchedule.Name,
                Inactive = jobSchedule.Inactive
            };
        }
    }
}
