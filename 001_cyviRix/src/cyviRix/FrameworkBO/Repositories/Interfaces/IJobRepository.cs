/*
 * Declares reading a JobDto by job UID, on top of IRepositoryBase.
 */
using System;
using cyviRix.Framework;
using cyviRix.FrameworkBO.Repositories.Models;

namespace cyviRix.FrameworkBO.Repositories.Interfaces
{
    public interface IJobRepository : IRepositoryBase
    {
        JobDto Read(Guid jobUid);
    }
}
