/*
 * Records CQM report usage by calling the UpdateCQMReportsUsageMetric stored procedure with a
 * metric type and subtype. The three-argument WriteRWTMetrics passes the values straight through.
 * The four-argument one first appends the CMS measure to the metric type, with the zeros just
 * after its last "CMS" trimmed. The scalar the procedure returns is not passed back to callers.
 */
using System.Collections.Generic;
using System.Data;
using System.Text;
using cyviRix.FrameworkBO.Interfaces.RealWorldTesting;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using Neo.Database;

namespace cyviRix.FrameworkBO.Services.RealWorldTesting {
  public class RWTCQMReportsService : IRWTCQMReportsService {

    /// <summary>
    /// Trims the zeros that directly follow the last "CMS" in the string, so "CMS0122v10" becomes
    /// "CMS122v10". A string without "CMS" comes back unchanged, and null input throws at the
    /// Contains call.
    /// </summary>
    private string RemoveLeadingZeroes(string inputStr) {
      StringBuilder builder = new StringBuilder(inputStr);

      if (inputStr.Contains("CMS")) {
        int cmsIndex = inputStr.LastIndexOf("CMS");
        if (cmsIndex >= 0) {
          string substr = inputStr.Substring(cmsIndex, inputStr.Length - cmsIndex);
          string number = "CMS" + inputStr.Substring(cmsIndex + 3, inputStr.Length - (cmsIndex + 3)).TrimStart('0');
          return builder.Replace(substr, number).ToString();
        }
      }

      return inputStr;
    }
    private object ExecuteStoredProcedure(ObjectContext objContext, string metricType, string metricSubType) {
      object metricCount = objContext.ExecuteScalar("UpdateCQMReportsUsageMetric", new List<IDataParameter>() {
        new DbDataParameter("metricType", metricType),
        new DbDataParameter("metricSubType", metricSubType),
      });

      return metricCount;
    }
    public void WriteRWTMetrics(ObjectContext objContext, string metricType, string metricSubType) {
      object metricCount = objContext.ExecuteScalar("UpdateCQMReportsUsageMetric", new List<IDataParameter>() {
        new DbDataParameter("metricType", metricType),
        new DbDataParameter("metricSubType", metricSubType),
      });
    }

    public void WriteRWTMetrics(ObjectContext objContext, string cmsMeasure, string metricType, string metricSubType) {
      // Need to add CMS "measure", from reports (and perhaps remove the leading zeros)
      StringBuilder builder = new StringBuilder(metricType);
      // With metricType "Report Run" and cmsMeasure "CMS0122", the procedure receives the metric
      // type "Report Run - CMS122".
      builder.Append(" - " + RemoveLeadingZeroes(cmsMeasure));
      ExecuteStoredProcedure(objContext, builder.ToString(), metricSubType);
    }

  }
}
