/*
 * Builds a statement batch from a set of responsible party balances. Create makes one batch
 * record, fetches access codes, then adds one batch detail and one linked batch process detail for
 * each balance that has an account responsible party. It saves these, then queues a superbill
 * insert procedure keyed by the batch uid and saves again. The first save comes before the
 * superbill command is queued, so the batch and its details are stored by then.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Neo.Core;
using cyviRix.Prm.BusinessObject;
using cyviRix.FrameworkBO.Util.BatchProcessing.StatementBatch;
using Neo.Database;

namespace FrameworkBO.BatchProcessHandlers.Statements
{
    public class StatementBatchProcessDetailCreator
    {
        /// <summary>
        /// An empty collection returns at once, so no batch record is made. Only the Superbill
        /// value of onDemand sets the main-account-only flag for the superbill procedure.
        /// </summary>
        public void Create(ObjectContext objectContext, Guid batchProcessUid, ICollection<ResponsiblePartyBalance> responsiblePartyBalances, StatementBatchDetail.OnDemands onDemand = StatementBatchDetail.OnDemands.None)
        {
            if (!responsiblePartyBalances.Any())
            {
                return;
            }

            var statementBatchUid = CreateStatementBatch(objectContext);

            CreateBatchDetails(objectContext, batchProcessUid, statementBatchUid, responsiblePartyBalances, onDemand);
            objectContext.SaveChanges();

            var mainAccountOnly = onDemand == StatementBatchDetail.OnDemands.Superbill;
            CreateStatementBatchDetailSuperbillRecords(objectContext, statementBatchUid, IsStatementsByFinacialCenter(responsiblePartyBalances), mainAccountOnly);
        }

        /// <summary>
        /// One balance with a financial center is enough. With three balances where only one has a
        /// center, the whole batch uses the by-financial-center procedure.
        /// </summary>
        private bool IsStatementsByFinacialCenter(ICollection<ResponsiblePartyBalance> responsiblePartyBalances)
        {
            return responsiblePartyBalances.Any(responsiblePartyBalance => responsiblePartyBalance.FinancialCenter != Guid.Empty);
        }

        /// <summary>
        /// The uid is generated here, set on the factory object and read back from its
        /// StatementBatchUid property.
        /// </summary>
        private Guid CreateStatementBatch(ObjectContext objectContext)
        {
            var statementBatchUid = Guid.NewGuid();
            var statementBatchFactory = new StatementBatchFactory(objectContext);
            var statementBatch = statementBatchFactory.CreateObject(statementBatchUid);
            statementBatch.StatementActionUid = SystemGuid.ProcessStatementActionUid;
            return statementBatch.StatementBatchUid;
        }

        private void CreateBatchDetails(ObjectContext objectContext, Guid batchProcessUid, Guid statementBatchUid, ICollection<ResponsiblePartyBalance> responsiblePartyBalances, StatementBatchDetail.OnDemands onDemand)
        {
            // Codes are assigned to every balance before the loop, so balances skipped below still
            // use up a code.
            PopulateResponsiblePartyBalancesWithAccessCode(objectContext, responsiblePartyBalances);

            var statementBatchProcessCreator = new StatementBatchProcessCreator();
            foreach (var responsiblePartyBalance in responsiblePartyBalances)
            {
                // A balance with an empty account responsible party gets neither a batch detail
                // nor a batch process detail.
                if (responsiblePartyBalance.AccountResponsiblePartyUid == Guid.Empty)
                {
                    continue;
                }

                var statementBatchDetailUid = CreateStatementBatchDetail(objectContext, statementBatchUid, responsiblePartyBalance, onDemand);
                statementBatchProcessCreator.CreateBatchProcessDetail(objectContext, batchProcessUid, statementBatchDetailUid);
            }
        }

        /// <summary>
        /// The quantity requested is the full collection count, including balances later skipped
        /// for having no account responsible party.
        /// </summary>
        private void PopulateResponsiblePartyBalancesWithAccessCode(ObjectContext objectContext, ICollection<ResponsiblePartyBalance> responsiblePartyBalances)
        {
            if (!responsiblePartyBalances.Any())
            {
                return;
            }

            using (var dbContext = objectContext.CreateSiblingContext())
            {
                int quantity = responsiblePartyBalances.Count;
                var accessCodes = (IEntityObjectList<NameValuePair>)dbContext.FetchEntityList("GenerateAccessCode_Multiple", new object[] { "@quantity", quantity });
                // If the procedure returns no list or a count other than the quantity, no balance
                // is changed and each keeps its prior AccessCode.
                if (accessCodes == null || accessCodes.Count == 0 || accessCodes.Count != quantity)
                {
                    return;
                }

                int i = 0;
                // Codes are matched to balances by position in enumeration order. The first
                // returned value goes to the first balance enumerated.
                foreach (var responsiblePartyBalance in responsiblePartyBalances)
                {
                    responsiblePartyBalance.AccessCode = accessCodes[i].Value;
                    i++;
                }
            }

        }

        /// <summary>
        /// The returned detail uid is what the caller links to the batch process detail.
        /// </summary>
        private Guid CreateStatementBatchDetail(ObjectContext objectContext, Guid statementBatchUid, ResponsiblePartyBalance responsiblePartyBalance, StatementBatchDetail.OnDemands onDemand)
        {
            var statementBatchDetailFactory = new StatementBatchDetailFactory(objectContext);
            var statementBatchDetail = statementBatchDetailFactory.CreateObject();
            statementBatchDetail.StatementBatchUid = statementBatchUid;
            statementBatchDetail.StatementBatchDetailUid = Guid.NewGuid();

            statementBatchDetail.AccountResponsiblePartyUid = responsiblePartyBalance.AccountResponsiblePartyUid;
            statementBatchDetail.AccessCode = responsiblePartyBalance.AccessCode;

            statementBatchDetail.OnDemand = onDemand;

            // An empty financial center leaves FinancialCenterUid as the factory object set it.
            if (responsiblePartyBalance.FinancialCenter != Guid.Empty)
            {
                statementBatchDetail.FinancialCenterUid = responsiblePartyBalance.FinancialCenter;
            }

            return statementBatchDetail.StatementBatchDetailUid;
        }

        /// <summary>
        /// The two branches differ only in the procedure name. The command is added to the
        /// context's DataStoreCommands list, and then SaveChanges is called.
        /// </summary>
        private void CreateStatementBatchDetailSuperbillRecords(ObjectContext objectContext, Guid statementBatchUid, bool isByFinancialCenter, bool mainAccountOnly)
        {
            if (!isByFinancialCenter)
            {
                var internalCommand = new DbObjectContextCommand("exec InsertStatementBatchDetailSuperbill @StatementBatchUid, @MainAccountOnly");
                internalCommand.AddParameter("@StatementBatchUid", statementBatchUid);
                internalCommand.AddParameter("@MainAccountOnly", mainAccountOnly);
                objectContext.DataStoreCommands.Add(internalCommand);
            }
            else
            {
                var internalCommand = new DbObjectContextCommand("exec InsertStatementBatchDetailSuperbillByFinancialCenter @StatementBatchUid, @MainAccountOnly");
                internalCommand.AddParameter("@StatementBatchUid", statementBatchUid);
                internalCommand.AddParameter("@MainAccountOnly", mainAccountOnly);
                objectContext.DataStoreCommands.Add(internalCommand);
            }

            objectContext.SaveChanges();
        }
    }
}
