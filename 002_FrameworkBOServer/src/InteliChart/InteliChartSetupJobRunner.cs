/*
 * Runs only the subscribe side of the InteliChart processor list, as a separate job that the main
 * job runner reschedules to run immediately whenever the security service reports a subscription.
 * Run proceeds only when the list holds at least one subscribe operation and the security service
 * reports a subscription. It then sets the subscription-update flag, creates and saves
 * credentials, runs each subscribe processor, and clears and saves the flag. Processor resolution,
 * result logging, exception reporting and the TryAgainLater and NotAuthorized aborts behave as
 * they do in the main job runner.
 */
using cyviRix.Framework.Exceptions;
using cyviRix.Framework.Interfaces;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.ServerLogging;
using FrameworkBO.Server.Interfaces.InteliChart;
using FrameworkBO.Server.InteliChart.Interfaces;
using FrameworkBO.Server.InteliChart.Models;
using FrameworkBO.Server.InteliChart.Payloads;
using Neo.Core;
using System;
using System.Collections.Generic;
using System.Linq;

namespace FrameworkBO.Server.InteliChart
{
    public class InteliChartSetupJobRunner : IInteliChartSetupJobRunner
    {
        private readonly InteliChartPayloadFactory _inteliChartPayloadFactory;
        private readonly IAppServerDbContext _dbContextProvider;
        private readonly IPayloadConfig _payloadConfig;
        private readonly IInteliChartSecurityService _securityService;
        private readonly InteliChartLogger _logger;
        private readonly IInteliChartIcMessageLogger _inteliChartIcMessageLogger;

        public InteliChartSetupJobRunner(
            IAppServerDbContext dbContextProvider,
            IPayloadConfig payloadConfig,
            IInteliChartSecurityService securityService,
            InteliChartLogger logger,
            IInteliChartIcMessageLogger inteliChartIcMessageLogger,
            InteliChartPayloadFactory inteliChartPayloadFactory)
        {
            _dbContextProvider = dbContextProvider;
            _payloadConfig = payloadConfig;
            _securityService = securityService;
            _logger = logger;
            _inteliChartIcMessageLogger = inteliChartIcMessageLogger;
            _inteliChartPayloadFactory = inteliChartPayloadFactory;
        }

        public void Run()
        {
            using (var objectContext = _dbContextProvider.GetDefaultObjectContext(nameof(InteliChartSetupJobRunner) + ".Run"))
            {
                var processorList = _payloadConfig.GetProcessorList();
                bool runSubscribeOperation = processorList.Any(x => x.IsSubscribeOperation);
                // Because && short-circuits, IsSubscribed is queried only when a subscribe
                // processor exists.
                bool isSubscribed = runSubscribeOperation && _securityService.IsSubscribed(objectContext);

                if (runSubscribeOperation && isSubscribed)
                {
                    // The flag stays set while the subscribe processors run. If one of them throws
                    // TryAgainLater or NotAuthorized, the clearing call and the final save are
                    // skipped.
                    _securityService.SetSubscriptionUpdate(objectContext, true);

                    _logger.Instance().Info("Subscribing though setup job");
                    ProcessSubscribes(objectContext, processorList);

                    _securityService.SetSubscriptionUpdate(objectContext, false);
                    objectContext.SaveChanges();
                }
            }
        }

        private void ProcessSubscribes(ObjectContext objectContext, IEnumerable<IcProcessorDto> processors)
        {
            // Credentials are created and saved before any subscribe processor runs, and this job
            // never clears them.
            _securityService.CreateCredentials(objectContext);
            objectContext.SaveChanges();

            foreach (var processor in processors.Where(x => x.IsSubscribeOperation))
            {
                RunProcessor(processor);
            }
        }
     
        private void RunProcessor(IcProcessorDto processor)
        {
            _logger.Instance().Debug($"Start processing payload {processor.SendablePayload}");
            // When the send throws, this placeholder Success result remains, so
            // DetermineSendResult does nothing and the next subscribe processor still runs.
            InteliChartSendResultDetails result = new InteliChartSendResultDetails()
                { SendablePayload = processor.SendablePayload, SendResult = SendResponseResultType.Success };

            try
            {
                result = LocatePayloadProcessorAndSend(processor);

                // A null result skips DetermineSendResult entirely.
                if (result == null)
                    return;
            }
            catch (Exception ex)
            {
                HandleProcessPayloadException(ex, processor.SendablePayload);
            }

            DetermineSendResult(result);
        }

        private InteliChartSendResultDetails LocatePayloadProcessorAndSend(IcProcessorDto processor)
        {
            IInteliChartPayloads payloadProcessor = _inteliChartPayloadFactory.GetInstance(processor);

            InteliChartSendResultDetails result = payloadProcessor.Send(processor);
            // This means the next run interval can happen - Some payloads have downsteam dependencies
            if (result == null)
                return null;

            LogProcessingResult(result, processor.SendablePayload);

            return result;
        }

        private void DetermineSendResult(InteliChartSendResultDetails result)
        {
            // A null result maps to Failure, which has no case and so falls through; only the two
            // cases below throw, and the exception ends Run.
            switch (result?.SendResult ?? SendResponseResultType.Failure)
            {
                case SendResponseResultType.TryAgainLater:
                    {
                        string msg = "Error: Premium Portal API is not available at this time. Unable to Send Payloads.";
                        _logger.Instance().Error(msg);
                        throw new DeveloperException(msg);
                    }

                case SendResponseResultType.NotAuthorized:
                    {
                        string msg = "Error: Premium Portal API is not authorized. Unable to send Payloads";
                        _logger.Instance().Error(msg);
                        throw new DeveloperException(msg);
                    }
            }
        }

        private void LogProcessingResult(InteliChartSendResultDetails result, string sendablePayload)
        {
            // Status codes above 300 count as HTTP send errors: 301 and 500 are counted, 200 and
            // 300 are not.
            var countOfIssueSendOnDataRESTRequest = result.PayloadContexts.Count(item => item.StatusCode.HasValue && (int)item.StatusCode > 300);
            int countOfLocalRejects = result.PayloadContexts.Count(item => item.IsLocalReject);
            
            _logger.Instance().InfoFormat("Finish processing payload {0} Generated: {1} LocalRejects: {2} OutOfDateCount: {3} HttpSendErrors: {4} SendResult {5} Payload Creation Time {6}",
                sendablePayload,
                result.PayloadContexts?.Count ?? 0,
                countOfLocalRejects,
                result.OutOfDateCount,
                countOfIssueSendOnDataRESTRequest,
                result.SendResult,
                result.PayloadCreationTime.ToString(@"hh\:mm\:ss\.ffffff"));
        }

     
        private void HandleProcessPayloadException(Exception ex, string sendablePayload)
        {
            // The message text matches the main job runner's, so entries from this job read the
            // same in the log and the IC message log.
            string msg = "InteliChartJobRunner Exception processing payload " + sendablePayload;
            _logger.Instance().Error(msg, ex);

            _inteliChartIcMessageLogger.WriteExceptionToIcMessageLog(sendablePayload, ex, msg, "Exception");

            // The error report goes through a new DBContext built from the provider's server and
            // database, with a stack trace taken here in the handler rather than from the
            // exception.
            var errorContext = new cyviRix.Framework.Context.DBContext(_dbContextProvider.DBContext.Server, _dbContextProvider.DBContext.Database);
            var strStackTrace = new System.Diagnostics.StackTrace(true);
            cyviRix.FrameworkBO.Util.ErrorReport.ReportException(errorContext, ex, strStackTrace, "InteliChart Processing Error", null, msg);
        }
    }
}
