/*
 * Declares reading a BatchProcessDto by its batch process UID.
 */
using System;
using cyviRix.Framework;
using cyviRix.FrameworkBO.Repositories.Models;

namespace cyviRix.FrameworkBO.Repositories.Interfaces
{
    public interface IBatchProcessRepository : IRepositoryBase
    {
        BatchProcessDto Read(Guid batchProcessUid);
    }
}
