/*
 * Decides whether a scheduled job may start by running a fixed list of configuration checks. Every
 * check is evaluated and the messages of the failing ones are joined. The job host is then marked
 * complete with that text, and the same text is logged as an error.
 */
using ApplicationServer.Interfaces.Jobs;
using FrameworkBO.Server.InteliChart.Interfaces;
using cyviRix.FrameworkBO.ServerLogging.Interfaces;
using System.Collections.Generic;
using System.Linq;

namespace FrameworkBO.Server.InteliChart.Infrastructure
{
    public class IcJobChecker: IIcJobChecker
    {
        /// <summary>
        /// Each entry pairs a test that must return true with the message reported when it returns
        /// false; the list order sets the order of the messages.
        /// </summary>
        private static readonly List<(System.Func<IInteliChartConfigurationService, bool> Check, string ErrorMessage)> Checks = new List<(System.Func<IInteliChartConfigurationService, bool>, string)>
        {
            (config => config.IsInteliChartLicensed(), "Is not licensed."),
            (config => config.IsInteliChartIntegrationActive(), "Is not active."),
            (config => config.HasVendorID(), "VendorId not configured.")
        };

        private readonly IInteliChartConfigurationService _configurationService;
        private readonly IInteliChartLogger _logger;

        public IcJobChecker(IInteliChartConfigurationService configurationService,IInteliChartLogger logger)
        {
            _logger = logger;
            _configurationService = configurationService;
        }

        public bool CanRunJob(IJobHost jobHost, string jobName)
        {
            var failedChecks = GetFailedChecks();
            if (!failedChecks.Any())
            {
                return true;
            }
            HandleFailedChecks(jobHost, jobName, failedChecks);
            return false;
        }

        public void ResetJobScheduleRunImmediately()
        {
            _configurationService.UpdateSetupJobScheduleToRunImmediately();
        }

        private List<string> GetFailedChecks()
        {
            // Where runs every check rather than stopping at the first failure, so all problems
            // appear in one message.
            return Checks
                .Where(item => !item.Check(_configurationService))
                .Select(item => item.ErrorMessage)
                .ToList();
        }

        private void HandleFailedChecks(IJobHost jobHost, string jobName, List<string> failedChecks)
        {
            var combinedMessage = string.Join(" ", failedChecks);
            SetJobStatus(jobHost, jobName, combinedMessage);
        }

        private void SetJobStatus(IJobHost jobHost, string jobName, string combinedErrorMessage)
        {
            // Example: for job "Billing" with both the licence and the vendor ID missing, the text
            // is "Billing Job not able to run: Is not licensed. VendorId not configured."
            var message = $"{jobName} Job not able to run: {combinedErrorMessage}";
            // A refused run still sets progress to 100 and puts the reason in the status message.
            jobHost.StatusPercentComplete = 100;
            jobHost.StatusMessage = message;
            _logger.Instance().ErrorFormat(message);
        }
    }
}
