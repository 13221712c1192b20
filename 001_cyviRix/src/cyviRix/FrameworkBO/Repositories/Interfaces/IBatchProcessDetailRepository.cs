/*
 * Declares reading a batch process detail by UID and saving its detail XML as a raw string.
 */
using System;
using cyviRix.Framework;
using cyviRix.FrameworkBO.Repositories.Models;

namespace cyviRix.FrameworkBO.Repositories.Interfaces
{
    public interface IBatchProcessDetailRepository : IRepositoryBase
    {
        BatchProcessDetailDto Read(Guid batchProcessDetailUid);

        void SaveDetailXmlAsXml(Guid batchProcessDetailUid, string xml);
    }
}
