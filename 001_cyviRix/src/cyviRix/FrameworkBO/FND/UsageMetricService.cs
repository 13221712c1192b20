using System;
using System.Collections.Generic;
using System.Data;
using AppService.Frameworks.Validation;
using cyviRix.FrameworkBO.Interfaces.FND;
using Neo.Core;
using Neo.Database;

namespace cyviRix.FrameworkBO.FND
{
    /// <summary>
    /// Daily usage counts kept by the database's UpdateGenericUsageMetric procedure (the one the real-world-testing
    /// metrics write through), which answers with the count after the increment.
    /// </summary>
    public class UsageMetricService : IUsageMetricService
    {
        public CommandResult<int> UpdateUsageMetric(ObjectContext objectContext, string metricType, string metricSubType, int incrementAmount = 1)
        {
            object metricCount = objectContext.ExecuteScalar("UpdateGenericUsageMetric", new List<IDataParameter>
            {
                new DbDataParameter("metricType", metricType),
                new DbDataParameter("metricSubType", metricSubType),
                new DbDataParameter("incrementFactor", incrementAmount),
            });
            return CommandResult.Success(Convert.ToInt32(metricCount));
        }
    }
}
