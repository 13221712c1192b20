/*
 * Specializes batch detail storage for statement batches. It converts XML strings to
 * StatementBatchProcessDocument and saves that document by detail UID.
 */
using System;
using cyviRix.Framework;
using cyviRix.FrameworkBO.Util.BatchProcessing.StatementBatch;

namespace cyviRix.FrameworkBO.Repositories.Interfaces
{
    public interface IBatchProcessDetailStatementsRepository : IBatchProcessDetailRepository
    {
        StatementBatchProcessDocument DetailXmlFromXml(string xml);

        void SaveDetailXml(Guid batchProcessDetailUid, StatementBatchProcessDocument detailXml);
    }
}
