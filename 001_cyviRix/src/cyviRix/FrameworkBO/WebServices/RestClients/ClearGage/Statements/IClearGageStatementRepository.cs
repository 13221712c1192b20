/*
 * Data access contract for on-demand statement creation. It creates a batch process from
 * parameters and a name prefix, returning its id together with a string. It builds database and
 * server contexts from an object context, and it reads batch results, responsible party lists, the
 * responsible party limit, a statement PDF by attachment id, and credentials. It reports whether a
 * batch is running, with error text in an out parameter, and it sets responsible party ids,
 * generated statement data and completion using the creation DTO.
 */
using System;
using System.Collections.Generic;
using cyviRix.Framework.Context;
using cyviRix.Framework.Interfaces;
using cyviRix.FrameworkBO.Util.BatchProcessing.StatementBatch;
using cyviRix.FrameworkBO.WebServices.RestClients.ClearGage.DTO;
using Neo.Core;

namespace cyviRix.FrameworkBO.WebServices.RestClients.ClearGage.Statements
{
    public interface IClearGageStatementRepository
    {
        Tuple<Guid, string> CreateBatchProcess(ObjectContext objectContext, string batchParameters,
            string batchNamePrefix);

        IDBContext CreateDbContext(ObjectContext objectContext);

        PRMServerContext CreatePrmServerContext(ObjectContext objectContext);

        List<BatchProcessStatementResultDto> GetBatchProcessStatementResults(ObjectContext objectContext,
            Guid batchProcessUid);

        List<OnDemandResponsiblePartyInfoDto> GetListOfResponsibleParties(ObjectContext objectContext, List<Guid> viewResponsibleParties);

        int GetMaxResponsibleParties(ObjectContext objectContext);

        byte[] GetStatementPdf(ObjectContext objectContext, Guid attachmentUid);

        bool IsBatchRunning(ObjectContext objectContext, Guid batchProcessUid, out string errorText);

        void SetBatchProcessCompleted(ObjectContext objectContext,
            ClearGageStatementCreationDto statementCreationDto);

        void SetResponsiblePartyUids(ObjectContext objectContext, ClearGageStatementCreationDto statementCreationDto);

        void LoadGeneratedStatementData(ObjectContext objectContext,
            ClearGageStatementCreationDto statementCreationDto);

        ClearGageCredentials GetClearGageCredentials(ObjectContext objectContext);
    }
}
