/*
 * Reads and sets a database-wide paused flag through a scalar function and a routine of the same
 * name.
 */
using Neo.Core;
using Neo.Database;
using System.Collections.Generic;
using System.Data;

namespace cyviRix.FrameworkBO.InteliChart.Payloads
{
    public class IcSuspendService
    {
        public static bool IsInteliChartPaused(ObjectContext oc)
        {
            // The cast requires the function to return a boolean and throws on a null result.
            return (bool)oc.ExecuteScalar("select dbo.IsInteliChartPaused()", null);
        }

        public static void SetInteliChartPaused(ObjectContext oc, bool pause)
        {
            var parameters = new List<IDataParameter>
            {
                new DbDataParameter("pause", pause)
            };
            // Any value this returns is discarded, because only the side effect matters.
            oc.ExecuteScalar("SetInteliChartPaused", parameters);
        }
    }
}
