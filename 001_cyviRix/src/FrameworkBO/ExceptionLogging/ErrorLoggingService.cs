/*
 * Implements IErrorLoggingService with two jobs. It builds a patient-facing "not available"
 * message that includes the practice's address and phone number from the injected settings
 * service. It also forwards error reports to the shared ErrorReport utility under the source label
 * "WebAPI Exception". The string overload of WriteErrorReport wraps the text in a new Exception
 * and goes through the Exception overload.
 */
using System;
using System.Text;
using AppService.Core.ErrorLogging;
using AppService.Core.Services.Settings;
using cyviRix.FrameworkBO;
using cyviRix.Framework.Interfaces;

namespace FrameworkBO.ExceptionLogging
{
    public class ErrorLoggingService : IErrorLoggingService
    {
        private readonly IPracticeSettingsService _practiceSettingsService;

        public ErrorLoggingService(IPracticeSettingsService practiceSettingsService)
        {
            _practiceSettingsService = practiceSettingsService;
        }

        /// <summary>
        /// For "statement" this gives "Your statement is currently not available. ...", then the
        /// formatted address, then the phone sentence. Each block is followed by one blank line.
        /// </summary>
        public string GenerateFriendlyErrorMessage(string objectNotAvailableName)
        {
            var practiceAddress = _practiceSettingsService.GetPracticeAddress();
            var sb = new StringBuilder();
            sb.AppendFormat("Your {0} is currently not available.  Please contact our office to request a copy.", objectNotAvailableName);
            sb.AppendLine();
            sb.AppendLine();
            sb.AppendFormat("{0}", practiceAddress.FormattedAddress);
            sb.AppendLine();
            sb.AppendLine();
            sb.AppendFormat("Our office phone is {0}.", practiceAddress.PhoneNumber);
            sb.AppendLine();
            sb.AppendLine();
            return sb.ToString();
        }

        public void WriteErrorReport(IContext ctx, string exceptionMessage, string notesToSave, string username)
        {
            // The wrapped exception is never thrown, so it carries no stack trace, only the
            // message text.
            WriteErrorReport(ctx, new Exception(exceptionMessage), notesToSave, username);
        }

        public void WriteErrorReport(IContext ctx, Exception ex, string notesToSave, string username)
        {
            cyviRix.FrameworkBO.Util.ErrorReport.ReportException(ctx, ex, null, notesToSave,username, "WebAPI Exception");
        }
    }
}
