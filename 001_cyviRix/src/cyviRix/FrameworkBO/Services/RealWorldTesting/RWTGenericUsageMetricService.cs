/*
 * Bumps a generic usage counter by calling the UpdateGenericUsageMetric stored procedure with a
 * metric type, subtype and increment factor; the factor defaults to 1 when callers omit it, and
 * the scalar result is not returned.
 */
using System.Collections.Generic;
using System.Data;
using cyviRix.FrameworkBO.Interfaces.RealWorldTesting;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using Neo.Database;

namespace cyviRix.FrameworkBO.Services.RealWorldTesting {
  public class RWTGenericUsageMetricService : IRWTGenericUsageMetricService {

    public void WriteRWTMetrics(ObjectContext objContext, string metricType, string metricSubType, int incrementFactor = 1) {
      object metricCount = objContext.ExecuteScalar("UpdateGenericUsageMetric", new List<IDataParameter>() {
        new DbDataParameter("metricType", metricType),
        new DbDataParameter("metricSubType", metricSubType),
        new DbDataParameter("incrementFactor", incrementFactor),
      });
    }

  }
}
