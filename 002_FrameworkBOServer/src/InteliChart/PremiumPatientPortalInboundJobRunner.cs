/*
 * Runs one pass over the configured polling processors. Each processor is built through the
 * factory and polled through the polling service. A successful poll moves the loop on to the next
 * processor. A TryAgainLater or NotAuthorized result is logged and thrown as a DeveloperException,
 * which ends the pass, so processors later in the list are not polled. Any other non-success
 * result falls through the switch with no action, and the loop continues.
 */
using Exceptions = cyviRix.Framework.Exceptions;
using System.Net.Http;
using System.Runtime.ExceptionServices;
using cyviRix.Framework;
using cyviRix.Framework.Exceptions;
using cyviRix.FrameworkBO.ServerLogging;
using cyviRix.Prm.BusinessObject;
using FrameworkBO.Server.Interfaces.InteliChart;
using FrameworkBO.Server.InteliChart.Infrastructure;
using FrameworkBO.Server.InteliChart.Interfaces;
using FrameworkBO.Server.InteliChart.Models;
using FrameworkBO.Server.InteliChart.PayloadsPolling;
using FrameworkBO.Server.InteliChart.WebClient;
using Newtonsoft.Json;
using HttpRequestMessage = System.Net.Http.HttpRequestMessage;
using HttpResponseMessage = System.Net.Http.HttpResponseMessage;
using Neo.Core;

namespace FrameworkBO.Server.InteliChart
{
    public class PremiumPatientPortalInboundJobRunner : IPremiumPatientPortalInboundJobRunner
    {
        
        private readonly IPollingConfig _pollingConfig;
        private readonly InteliChartLogger _logger;
        private readonly IInteliChartPollingProcessorFactory _pollingProcessorFactory;
        private readonly IPollingProcessorService _pollingProcessorService;

        public PremiumPatientPortalInboundJobRunner(IPollingConfig pollingConfig, InteliChartLogger logger,
            IInteliChartPollingProcessorFactory pollingProcessorFactory, IPollingProcessorService pollingProcessorService)
        {
            _pollingConfig = pollingConfig;
            _logger = logger;
            _pollingProcessorFactory = pollingProcessorFactory;
            _pollingProcessorService = pollingProcessorService;
        }


        private const string TryAgainLaterMsg = "Error: Premium Portal API is not available at this time. Unable to Send Payloads.";
        private const string NotAuthorizedMsg = "Error: Premium Portal API is not authorized. Unable to send Payloads";
        
        /// <summary>
        /// onlyPriority is passed straight to GetProcessorList; the runner does no filtering of its
        /// own.
        /// </summary>
        public void Run(bool onlyPriority = false)
        {
            var processors = _pollingConfig.GetProcessorList(onlyPriority);
            foreach (var processor in processors)
            {
                _logger.Instance().Debug($"Starting processing polling payload {processor.SendablePayload}");
                var generalProcessor = _pollingProcessorFactory.GetInstance(processor);
                // Only SendResult is read from the context the poll returns; the rest of it is
                // discarded here.
                var sendResult = _pollingProcessorService.Poll(generalProcessor, processor).SendResult;
                if (sendResult == SendResponseResultType.Success) continue;

                switch (sendResult)
                {
                    case SendResponseResultType.TryAgainLater:
                        _logger.Instance().Error(TryAgainLaterMsg);
                        // Throwing here leaves earlier processors in the list already polled and
                        // later ones never reached.
                        throw new DeveloperException(TryAgainLaterMsg);
                    case SendResponseResultType.NotAuthorized:
                        _logger.Instance().Error(NotAuthorizedMsg);
                        throw new DeveloperException(NotAuthorizedMsg);
                }
            }
        }
    }
}
