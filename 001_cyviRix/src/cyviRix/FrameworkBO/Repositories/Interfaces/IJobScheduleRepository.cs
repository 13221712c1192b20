/*
 * Declares reading a job schedule by its Guid and marking a schedule inactive by UID.
 */
using System;
using cyviRix.Framework;
using cyviRix.FrameworkBO.Repositories.Models;

namespace cyviRix.FrameworkBO.Repositories.Interfaces
{
    public interface IJobScheduleRepository : IRepositoryBase
    {
        JobScheduleDto Read(Guid jobScheduleGuid);

        void SetInactive(Guid jobScheduleUid);
    }
}
