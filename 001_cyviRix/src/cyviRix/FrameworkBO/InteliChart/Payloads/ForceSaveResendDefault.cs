/*
 * Deletes the IcTransacted rows that link one object, identified by table name and uid, to one API
 * name, and returns the number of rows removed.
 */
using cyviRix.FrameworkBO.InteliChart.Models;
using cyviRix.FrameworkBO.Util.ServiceUtils;
using Neo.Core;
using Neo.Database;
using System.Collections.Generic;
using System.Data;

namespace cyviRix.FrameworkBO.InteliChart.Payloads
{
    public class ForceSaveResendDefault : IForcePayloadResendAction
    {
        public string InstanceId => "Default";

        public int ForceResend(ObjectContext objectContext, IcTransactedIdentifierParameters tip)
        {
            // This action needs exactly one identifier and deletes nothing otherwise.
            if (tip.Parameters.Count != 1)
                return 0;

            // All three conditions must match, so a row linked to the same object under another
            // API name is kept.
            var sql = @"
                DELETE IcTransacted FROM IcTransacted it WITH(NOLOCK)
                    JOIN IcRelTransacted irt WITH(NOLOCK)
                        ON irt.IcTransactedUid = it.IcTransactedUid
                           AND irt.ForeignObjectName = @tableName
                           AND irt.ForeignObjectUid = @foreignObjectUid
                WHERE it.InteliChartApiName = @apiName";

            // Null names are passed as empty strings, which match a row only if its stored name is
            // empty.
            var parameters = new List<IDataParameter>
            {
                new DbDataParameter("@tableName", tip.Parameters[0].TableName ?? string.Empty),
                new DbDataParameter("@foreignObjectUid", tip.Parameters[0].ForeignObjectUid),
                new DbDataParameter("@apiName", tip.ApiName ?? string.Empty)
            };

            var result = objectContext.ExecuteNonQuery(sql, parameters, -1);
            return result;
        }
    }
}
