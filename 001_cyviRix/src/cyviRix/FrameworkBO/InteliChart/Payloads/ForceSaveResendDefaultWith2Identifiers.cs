/*
 * Deletes the IcTransacted rows for one API name that are linked to two given objects at once, and
 * returns the number of rows removed.
 */
using cyviRix.FrameworkBO.InteliChart.Models;
using cyviRix.FrameworkBO.Util.ServiceUtils;
using Neo.Core;
using Neo.Database;
using System.Collections.Generic;
using System.Data;

namespace cyviRix.FrameworkBO.InteliChart.Payloads
{
    public class ForceSaveResendDefaultWith2Identifiers : IForcePayloadResendAction
    {
        public string InstanceId => "DefaultWith2Identifiers";

        public int ForceResend(ObjectContext objectContext, IcTransactedIdentifierParameters tip)
        {
            // Exactly two identifiers are required, and any other count returns 0.
            if (tip.Parameters.Count != 2)
                return 0;

            // Each object needs its own join to the link table, so a row is deleted only when it
            // has a link to the first object and a link to the second. A row linked to only one of
            // them survives. Swapping the two identifiers gives the same result.
            var sql = @"
                DELETE IcTransacted From IcTransacted IT WITH(NOLOCK)
                    JOIN IcRelTransacted irt1 WITH(NOLOCK)
                        ON irt1.IcTransactedUid = it.IcTransactedUid
                           AND irt1.ForeignObjectName = @tableName1
                           AND irt1.ForeignObjectUid = @foreignObjectUid1
                    JOIN IcRelTransacted irt2 WITH(NOLOCK)
                        ON irt2.IcTransactedUid = it.IcTransactedUid
                           AND irt2.ForeignObjectName = @tableName2
                           AND irt2.ForeignObjectUid = @foreignObjectUid2
                WHERE it.InteliChartApiName = @apiName";

            // Both identifiers pass each table name as an empty string when it is null, the same
            // way the API name is handled.
            var parameters = new List<IDataParameter>
            {
                new DbDataParameter("@tableName1", tip.Parameters[0].TableName ?? string.Empty),
                new DbDataParameter("@foreignObjectUid1", tip.Parameters[0].ForeignObjectUid),
                new DbDataParameter("@tableName2", tip.Parameters[1].TableName ?? string.Empty),
                new DbDataParameter("@foreignObjectUid2", tip.Parameters[1].ForeignObjectUid),
                new DbDataParameter("@apiName", tip.ApiName ?? string.Empty)
            };

            // Returns the affected row count.
            var result = objectContext.ExecuteNonQuery(sql, parameters, -1);
            return result;
        }
    }
}
