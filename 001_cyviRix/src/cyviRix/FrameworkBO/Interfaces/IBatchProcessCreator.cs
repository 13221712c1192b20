/*
 * Declares four ways to create a batch process: with or without an autoStart flag, from a job
 * through an IDBContext instead of an ObjectContext, or for a given user returning the
 * BatchProcess entity rather than its Guid.
 */
using Neo.Core;
using cyviRix.Framework.Interfaces;
using cyviRix.Prm.BusinessObject;
using System;

namespace cyviRix.FrameworkBO.Interfaces
{
    public interface IBatchProcessCreator
    {
        Guid CreateBatchProcess(ObjectContext objectContext, Guid batchProcessType, string parametersXml, 
            string batchName, bool autoStart);

        Guid CreateBatchProcess(ObjectContext objectContext, Guid batchProcessType, string parametersXml, string batchName);

        Guid CreateBatchProcessFromJob(IDBContext dbContext, Guid batchProcessType, string parametersXml, string jobName);

        BatchProcess Create(ObjectContext objectContext, Guid batchProcessType, bool autoStartDetail,
            string batchName, Guid currentUserGuid);
    }

}
