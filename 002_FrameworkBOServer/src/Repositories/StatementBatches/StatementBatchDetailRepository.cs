/*
 * Reads statement batch detail records through an object context and maps them to transfer
 * objects, and resets one detail's completion status with a direct SQL update. Read opens its own
 * context, finds the record through the public static finder and maps it, returning null when
 * nothing matches. The finder takes the caller's context, so other code can look up an entity
 * within a context it already holds. The status reset does not use a context at all and hands a
 * SQL string to the base class's update runner.
 */
using System;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.Repositories;
using cyviRix.FrameworkBO.Repositories.Interfaces;
using cyviRix.FrameworkBO.Repositories.Models;
using cyviRix.Prm.BusinessObject;
using Neo.Core;

namespace FrameworkBO.Server.Repositories.StatementBatches
{
    public class StatementBatchDetailRepository
    :   RepositoryBase
    ,   IStatementBatchDetailRepository
    {
        public StatementBatchDetailRepository(
            IAppServerDbContext appServerDbContext)
        :   base(
                appServerDbContext)
        {
        }
        
        /// <summary>
        /// Returns null rather than throwing when no detail has the given uid. Mapping runs inside
        /// the using block, so the values are copied out before the context is disposed.
        /// </summary>
        public StatementBatchDetailDto Read(
            Guid statementBatchDetailUid)
        {
            using (
                ObjectContext objectContext
                =   AppServerDbContext
                    .GetDefaultObjectContext(
                        $"{nameof(StatementBatchDetailRepository)}.{nameof(Read)}"))
            {
                StatementBatchDetail statementBatchDetail
                =   FindStatementBatchDetail(
                        objectContext,
                        statementBatchDetailUid);

                return
                    statementBatchDetail == null
                    ?   null
                    :   Map(
                            statementBatchDetail);
            }
        }

        public static StatementBatchDetail FindStatementBatchDetail(
            ObjectContext objectContext,
            Guid statementBatchDetailUid)
        {
            StatementBatchDetailFactory factory
            =   new StatementBatchDetailFactory(
                    objectContext);

            return
                factory
                .FindObject(
                    statementBatchDetailUid);
        }
        
        /// <summary>
        /// Only the row with this uid whose CompletionStatus is '2' is changed, to '0'; a row with
        /// any other status is left as it is. An empty uid returns before any SQL is built.
        /// </summary>
        public void ClearCompletionStatusIfPortalOnly(
            Guid statementBatchDetailUid)
        {
            if (statementBatchDetailUid == Guid.Empty)
            {
                return;
            }

            string sql
            =   $"UPDATE StatementBatchDetail Set CompletionStatus='0' from StatementBatchDetail sbd where sbd.StatementBatchDetailUid='{statementBatchDetailUid}' AND CompletionStatus='2'";
            
            ExecuteUpdateQuery(
                sql);
        }

        /// <summary>
        /// Copies seven fields one to one; the entity's StatementDate goes into the DTO property
        /// StatemenDate.
        /// </summary>
        private static StatementBatchDetailDto Map(
            StatementBatchDetail statementBatchDetail)
        {
            StatementBatchDetailDto statementBatchDetailDto
            =   new StatementBatchDetailDto
                {
                    StatementBatchDetailUid     =   statementBatchDetail.StatementBatchDetailUid,
                    StatementBatchUid           =   statementBatchDetail.StatementBatchUid,
                    AccountResponsiblePartyUid  =   statementBatchDetail.AccountResponsiblePartyUid,
                    FinancialCenterUid          =   statementBatchDetail.FinancialCenterUid,
                    AttachmentUid               =   statementBatchDetail.AttachmentUid,
                    CompletionStatus            =   statementBatchDetail.CompletionStatus,
                    StatemenDate                =   statementBatchDetail.StatementDate
                };

            return statementBatchDetailDto;
        }
    }
}
