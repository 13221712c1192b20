/*
 * Builds delete payloads for billing balances that must be removed from the portal, then cleans up
 * the transacted records left by the earlier save API. CreatePayloads turns each out-of-date row
 * into a payload that carries only the account number, tagged with the account responsible party
 * uid. After a send that is Success or SuccessUnverified, the post-send callback reads that uid
 * back. It then finds the transmitted SavePatientBillingBalance records for that party and deletes
 * each one, logging both uids. Clearing RequiresTransactedIdentifier keeps these delete payloads
 * from creating transacted records of their own.
 */
using SqlHelper = cyviRix.FrameworkBO.Util.InteliChart.SqlHelper;
using cyviRix.Framework.Interfaces;
using FrameworkBO.Server.InteliChart.Infrastructure;
using FrameworkBO.Server.InteliChart.Interfaces;
using FrameworkBO.Server.InteliChart.Models;
using cyviRix.Framework.Util;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.ServerLogging.Interfaces;
using log4net;
using Neo.Database;
using System;
using System.Collections.Generic;

namespace FrameworkBO.Server.InteliChart.Payloads
{
    public class DeletePatientBillingBalance : PayloadsBase, IInteliChartPayloads, cyviRix.FrameworkBO.Util.ServiceUtils.IServiceInstanceWithInstanceId
    {
        /// <summary>
        /// This API name is used both in the SQL filter and in each delete call, so the lookup and
        /// the deletes target the same records.
        /// </summary>
        private const string ApiNameToDelete = "SavePatientBillingBalance";
        private readonly IIcTransactedService _transactedService;

        public DeletePatientBillingBalance(
            IAppServerDbContext dbContextProvider, IPayloadBaseService payloadBaseService,
            IIcTransactedService transactedService, IInteliChartLogger logger) : base(dbContextProvider, payloadBaseService, logger)
        {
            _transactedService = transactedService;
        }

        public override InteliChartSendResultDetails CreatePayloads(IcProcessorDto icProcessorDto)
        {
            // When the base helper yields a null or empty list, the result it returned goes back
            // unchanged, with no payload contexts added.
            var (outOfDateList, payloadResult) = GetOutOfDateList<DeletePatientBillingBalanceOutOfDateDto>(icProcessorDto);

            if (outOfDateList == null || outOfDateList.Count == 0)
            {
                return payloadResult;
            }

            foreach (var outOfDateRow in outOfDateList)
            {
                var singleResult = new DeletePatientBillingBalanceDto
                {
                    AccountNumber = outOfDateRow.AccountNumber
                };

                // MessageObjectId carries the responsible party uid, and PayloadPostSendCallback
                // later uses it to find the rows to delete.
                var context = new PayloadContext(icProcessorDto)
                {
                    MessageObjectId = outOfDateRow.AccountResponsiblePartyUid,
                    DiagnosticMessage = CreateDiagnosticMessage(outOfDateRow),
                    Payload = singleResult,
                };

                payloadResult.PayloadContexts.Add(context);

                // The flag is set inside the loop, so this payload changes it only when at least
                // one row exists.
                RequiresTransactedIdentifier = false; //Do not create an IcTransacted record since we are deleting one
            }
            return payloadResult;
        }

        protected override void PayloadPostSendCallback(PayloadContext context)
        {
            // A null context, or any result other than Success or SuccessUnverified, leaves the
            // saved transacted records in place.
            if (context == null || (context.SendResult != SendResponseResultType.Success && context.SendResult != SendResponseResultType.SuccessUnverified))
            {
                return;
            }

            // One object context serves the lookup and every delete, and it is disposed when the
            // method ends.
            using var objectContext = _dbContextProvider.GetDefaultObjectContext(TraceLocationService.TraceLocation());
            var toBeDeleted = GetSavePatientBillingBalanceTransacted(objectContext, context.MessageObjectId);
            foreach (var row in toBeDeleted)
            {
                // Each record is identified by both foreign objects. For example, two patients
                // under one responsible party give two rows and two deletes.
                _transactedService.DeleteIcTransactedRow(objectContext, ApiNameToDelete, "AccountResponsibleParty", row.AccountResponsiblePartyUid, "Patient", row.PatientUid);
                _logger.Instance().InfoFormat("ForceResend  Deleted IcTransacted row for DeletePatientBillingBalance` AccountResponsiblePartyUid: {0}, PatientUid: {1}",
                    row.AccountResponsiblePartyUid, row.PatientUid);
            }
        }

        private string CreateDiagnosticMessage(DeletePatientBillingBalanceOutOfDateDto dto)
        {
            const string template = "AccountResponsibleParty: {0}, AccountNumber: {1}";
            return string.Format(template, dto.AccountResponsiblePartyUid, dto.AccountNumber);
        }


        private static List<SavePatientBillingBalanceIcTransactedDto> GetSavePatientBillingBalanceTransacted(Neo.Core.ObjectContext objectContext, Guid? accountResponsiblePartyUid)
        {
            // A null or empty uid returns an empty list without running the query, so the callback
            // deletes nothing.
            if (accountResponsiblePartyUid is null || accountResponsiblePartyUid == Guid.Empty)
            {
                return new List<SavePatientBillingBalanceIcTransactedDto>();
            }

            // Each record is joined to its Patient relation row and its AccountResponsibleParty
            // relation row. Only records already transmitted (Transmitted = 1) are returned.
            const string template = @"
SELECT 
    irtPatient.ForeignObjectUid AS PatientUid,
    irtArp.ForeignObjectUid AS AccountResponsiblePartyUid
FROM IcTransacted it WITH (NOLOCK)
JOIN IcRelTransacted irtPatient WITH (NOLOCK)
    ON irtPatient.IcTransactedUid = it.IcTransactedUid
    AND irtPatient.ForeignObjectName = 'Patient'
JOIN IcRelTransacted irtArp WITH (NOLOCK)
    ON irtArp.IcTransactedUid = it.IcTransactedUid
    AND irtArp.ForeignObjectName = 'AccountResponsibleParty'
WHERE it.InteliChartApiName = '{0}'
  AND it.Transmitted = 1 
  AND irtArp.ForeignObjectUid = '{1}'";

            // The API name fills {0} and the uid fills {1} as its Guid string, placed directly in
            // the SQL text.
            var sql = string.Format(template, ApiNameToDelete, accountResponsiblePartyUid);
            return SqlHelper.SelectSingleResultSet<SavePatientBillingBalanceIcTransactedDto>(
                sqlCommand: sql,
                columnNames: SqlHelper.GetNames(objectContext));
        }
        /// <summary>
        /// Row shape for the query above; the property names match the SELECT column aliases.
        /// </summary>
        public class SavePatientBillingBalanceIcTransactedDto
        {
            public Guid PatientUid { get; set; }
            public Guid AccountResponsiblePartyUid { get; set; }
        }
    }
}
