using AppService.Core.Models.CombinedUDS;

namespace cyviRix.FrameworkBO.BatchProcessHandlers.CombinedUDS.Interfaces
{
    public interface ICombinedUdsReportFactory
    {
        /// <summary>
        /// Creates individual reports based on the report id
        /// We do not rely on an IoC container here, as each report gets created when the combined manager
        /// specifies, via a switch statement
        /// </summary>
        /// <param name="reportId"></param>
        /// <returns>ICombinedUdsReport</returns>
        ICombinedUdsReport Create(CombinedUdsReports.CombinedUdsReportInstanceEnums reportId);
    }
}
