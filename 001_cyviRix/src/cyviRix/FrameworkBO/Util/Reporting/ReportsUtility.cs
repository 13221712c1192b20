/*
 * Writes prefixed messages to the shared mobile logger at whichever levels the caller selects, and
 * registers the reports license key that is read from a product parameter. The two methods share
 * only the logger and the prefix, and neither calls the other.
 */
using Bold.Licensing;
using FrameworkBO.MobileLogging;
using cyviRix.Prm.BusinessObject;
using Neo.Core;

namespace cyviRix.FrameworkBO.Util.Reporting
{
    public class ReportsUtility
    {
        private readonly IMobileLog _logger = MobileLogger.Current;
        private string LogEntryPrefix = "BoldReports: ";
        /// <summary>
        /// Each flag is checked on its own, so one call can write the same message at info, debug
        /// and error; with the defaults it logs at error only.
        /// </summary>
        public void Logger(string logMessage, bool bInfo = false, bool bDebug = false, bool bError = true)
        {
            if (!string.IsNullOrEmpty(logMessage))
            {
                string sExtMessage = (this.LogEntryPrefix + logMessage);
                if (bInfo && _logger.IsInfoEnabled)
                {
                    _logger.Info(sExtMessage);
                }

                if (bDebug && _logger.IsDebugEnabled)
                {
                    _logger.Debug(sExtMessage);
                }

                if (bError && _logger.IsErrorEnabled)
                {
                    _logger.Error(sExtMessage);
                }
            }
        }

        public void RegisterBoldReportsLicense(ObjectContext context)
        {
            ListProductParameterFactory listProductFactory = new ListProductParameterFactory(context);
            ListProductParameter listProduct = listProductFactory.FindObject(SystemGuid.BoldReportsToken);
            // If no parameter exists for the token id, nothing is registered and no error is
            // raised.
            if (listProduct != null)
            {
                BoldLicenseProvider.RegisterLicense(listProduct.StringValue, false, "https://websiteapiv2.boldbi.com/");
            }

        }
    }

}
