/*
 * Reads statement batch details as StatementBatchDetailDto objects and can reset one detail's
 * completion status. Read uses the public static FindStatementBatchDetail, which callers that hold
 * their own object context can also call. The status reset runs a direct UPDATE through the
 * inherited ExecuteUpdateQuery.
 */
using System;
using FrameworkBO.MobileNeo;
using cyviRix.FrameworkBO.Repositories.Interfaces;
using cyviRix.FrameworkBO.Repositories.Models;
using cyviRix.Prm.BusinessObject;
using Neo.Core;

namespace cyviRix.FrameworkBO.Repositories.Statements
{
    public class StatementBatchDetailRepository : RepositoryBase, IStatementBatchDetailRepository
    {
        public StatementBatchDetailRepository(IDBContextProvider dbContextProvider) : base(dbContextProvider)
        {
        }

        public StatementBatchDetailDto Read(Guid statementBatchDetailUid)
        {
            using (ObjectContext objectContext = DBContextProvider.GetDefaultObjectContext("StatementBatchDetailRepository.Read"))
            {
                var statementBatchDetail = FindStatementBatchDetail(objectContext, statementBatchDetailUid);
                return statementBatchDetail == null ? null : Map(statementBatchDetail);
            }
        }

        /// <summary>
        /// The caller owns the context and its disposal; Read treats a null result from this method
        /// as not found.
        /// </summary>
        public static StatementBatchDetail FindStatementBatchDetail(ObjectContext objectContext, Guid statementBatchDetailUid)
        {
            var statementBatchDetailFactory = new StatementBatchDetailFactory(objectContext);
            var statementBatchDetail = statementBatchDetailFactory.FindObject(statementBatchDetailUid);
            return statementBatchDetail;
        }

        public void ClearCompletionStatusIfPortalOnly(Guid statementBatchDetailUid)
        {
            // An empty Guid is rejected before any SQL is built.
            if(statementBatchDetailUid == Guid.Empty)
                return;

            // Only a row whose CompletionStatus is '2' is changed to '0'; any other status, or a
            // Uid with no matching row, leaves the table untouched. The Guid goes into the text in
            // its standard hyphenated form.
            var sql = string.Format("UPDATE StatementBatchDetail Set CompletionStatus='0' from StatementBatchDetail sbd "
                                    + "where sbd.StatementBatchDetailUid='{0}' AND CompletionStatus='2'",
                                    statementBatchDetailUid);
            
            ExecuteUpdateQuery(sql);
        }

        private static StatementBatchDetailDto Map(StatementBatchDetail sbd)
        {
            // StatementDate is copied into the DTO's StatemenDate property.
            return new StatementBatchDetailDto
                {
                    StatementBatchDetailUid = sbd.StatementBatchDetailUid,
                    StatementBatchUid = sbd.StatementBatchUid,
                    AccountResponsiblePartyUid = sbd.AccountResponsiblePartyUid,
                    FinancialCenterUid = sbd.FinancialCenterUid,
                    AttachmentUid = sbd.AttachmentUid,
                    CompletionStatus = sbd.CompletionStatus,
                    StatemenDate = sbd.StatementDate
                };
        }
    }
}
