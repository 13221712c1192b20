/*
 * Drives the scheduled push of payloads to InteliChart and stops at once while the integration is
 * paused. On a full run, not a priority-only one, Run first handles subscription state. It
 * requests an immediate setup job when subscribed, runs subscribe processors after creating
 * credentials when a subscription is pending, and runs unsubscribe processors and then clears
 * credentials when an unsubscription is pending. It then sends delete payloads and afterwards runs
 * the regular processors. Each processor is resolved through the payload factory and its result is
 * logged. TryAgainLater or NotAuthorized throw and end the run; other failures and exceptions are
 * reported and processing moves on.
 */
using cyviRix.Framework.Exceptions;
using cyviRix.Framework.Interfaces;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.InteliChart.Payloads;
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
    public class InteliChartJobRunner : IInteliChartJobRunner
    {
        private readonly InteliChartPayloadFactory _inteliChartPayloadFactory;
        private readonly IPayloadConfig _payloadConfig;
        private readonly IAppServerDbContext _dbContextProvider;
        private readonly InteliChartLogger _logger;
        private readonly IInteliChartSecurityService _securityService;
        private readonly IInteliChartIcMessageLogger _inteliChartIcMessageLogger;
        private readonly IInteliChartConfigurationService _configurationService;

        public InteliChartJobRunner(
            InteliChartPayloadFactory payloadFactory,
            IPayloadConfig payloadConfig,
            IAppServerDbContext dbContext,
            InteliChartLogger logger,
            IInteliChartSecurityService securityService,
            IInteliChartIcMessageLogger inteliChartIcMessageLogger,
            IInteliChartConfigurationService configurationService)
        {
            _inteliChartPayloadFactory = payloadFactory;
            _payloadConfig = payloadConfig;
            _dbContextProvider = dbContext;
            _logger = logger;
            _securityService = securityService;
            _inteliChartIcMessageLogger = inteliChartIcMessageLogger;
            _configurationService = configurationService;
        }

        public void Run(bool onlyPriority = false)
        {
            using (var objectContext = _dbContextProvider.GetDefaultObjectContext(nameof(InteliChartJobRunner) + ".Run"))
            {
                // The pause is checked here and again before each regular processor, so a pause
                // set during a run takes effect at the next processor; the subscription steps and
                // deletes do not recheck it.
                if (IcSuspendService.IsInteliChartPaused(objectContext))
                    return;
                
                var processorList = _payloadConfig.GetProcessorList(onlyPriority);

                // Priority-only runs skip subscription handling and deletes and go straight to the
                // regular processors.
                if (!onlyPriority)
                {
                    if(_securityService.IsSubscribed(objectContext))
                    {
                        _configurationService.UpdateSetupJobScheduleToRunImmediately();
                    }
                    
                    if (_securityService.RequiresSubscription(objectContext))
                    {
                        ProcessSubscribes(objectContext, processorList);
                        // The subscription-update flag is cleared only after every subscribe
                        // processor returns; a TryAgainLater or NotAuthorized exception from one
                        // skips this call and the save.
                        _securityService.SetSubscriptionUpdate(objectContext, false);
                        objectContext.SaveChanges();
                    }

                    if (_securityService.RequiresUnsubscription(objectContext))
                    {
                        // Credentials are cleared inside ProcessUnsubscribes only after every
                        // unsubscribe processor has run.
                        ProcessUnsubscribes(objectContext, processorList);

                        _securityService.SetSubscriptionUpdate(objectContext, false);
                        objectContext.SaveChanges();
                    }

                    var deleteProcessorList = _payloadConfig.GetDeleteProcessorList();
                    RunDeleteProcessors(deleteProcessorList);
                }

                // Subscribe and unsubscribe processors are excluded here because they run only
                // through the flag-driven steps above.
                foreach (var processor in processorList.Where(x => !x.IsSubscribeOperation && !x.IsUnsubscribeOperation))
                {
                    if (IcSuspendService.IsInteliChartPaused(objectContext))
                        return;
                    RunProcessor(processor);
                }
            }
        }

        private void ProcessSubscribes(ObjectContext objectContext, IEnumerable<IcProcessorDto> processors)
        {
            // Credentials are created and saved before any subscribe processor runs.
            _securityService.CreateCredentials(objectContext);
            objectContext.SaveChanges();

            foreach (var processor in processors.Where(x => x.IsSubscribeOperation))
            {
                RunProcessor(processor);
            }
        }

        private void ProcessUnsubscribes(ObjectContext objectContext, IEnumerable<IcProcessorDto> processors)
        {
            foreach (var processor in processors.Where(x => x.IsUnsubscribeOperation))
            {
                RunProcessor(processor);
            }

            _securityService.ClearCredentials(objectContext);
            objectContext.SaveChanges();
        }

        private void RunProcessor(IcProcessorDto processor)
        {
            _logger.Instance().Debug($"Start processing payload {processor.SendablePayload}");
            // This placeholder Success result survives when the send throws, because the
            // assignment below never completes; DetermineSendResult then does nothing and the
            // caller moves to the next processor.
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

        private void LogProcessingResult(InteliChartSendResultDetails result, string sendablePayload)
        {
            // Status codes above 300 count as HTTP send errors: 301 and 500 are counted, 200 and
            // 300 are not.
            var countOfIssueSendOnDataRESTRequest = result.PayloadContexts.Count(item => item.StatusCode.HasValue && (int)item.StatusCode > 300);
            int countOfLocalRejects = result.PayloadContexts.Count(item => item.IsLocalReject);

            // The creation time prints as hours, minutes, seconds and millionths of a second with
            // escaped separators.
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
            string msg = "InteliChartJobRunner Exception processing payload " + sendablePayload;
            _logger.Instance().Error(msg, ex);

            _inteliChartIcMessageLogger.WriteExceptionToIcMessageLog(sendablePayload, ex, msg, "Exception");

            // The error report goes through a new DBContext built from the provider's server and
            // database, with a stack trace captured here in the handler rather than the
            // exception's own trace.
            var errorContext = new cyviRix.Framework.Context.DBContext(_dbContextProvider.DBContext.Server, _dbContextProvider.DBContext.Database);
            var strStackTrace = new System.Diagnostics.StackTrace(true);
            cyviRix.FrameworkBO.Util.ErrorReport.ReportException(errorContext, ex, strStackTrace, "InteliChart Processing Error", null, msg);
        }

        private void DetermineSendResult(InteliChartSendResultDetails result)
        {
            // A null result maps to Failure. Failure, Success and any other value without a case
            // fall through without throwing; only the two cases below abort the run.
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

        /// <summary>
        /// since delete processors are run separatly becouse they are tied to another payload this is the locator for the single
        /// delete payload that does the delete.
        /// </summary>
        /// <param name="deleteProcessors">list of delete process records that contains details for both the processor for the delete and whatever payload needed to be delete</param>
        private void RunDeleteProcessors(IList<IcDeleteProcessorDto> deleteProcessors)
        {
            // One DeleteClinicalData payload is resolved once and sent for every delete record.
            IInteliChartPayloads deleteClinicalDataPayload = _inteliChartPayloadFactory.GetInstanceByName("DeleteClinicalData");
            foreach (var processor in deleteProcessors)
            {
                _logger.Instance().Debug($"Start processing delete payload DeleteClinicalData for {processor.OriginalMessageName}");
                InteliChartSendResultDetails result = new InteliChartSendResultDetails()
                { SendablePayload = processor.OriginalMessageName, SendResult = SendResponseResultType.Success };
                try
                {
                    result = deleteClinicalDataPayload.Send(processor);
                    // A null result returns from the whole method, so later delete records are not
                    // sent in this run.
                    if (result == null)
                        return;
                    _logger.Instance().Info(string.Format("Finish processing delete payload DeleteClinicalData for {0} Generated: {1} SendResult {2}",
                        processor.OriginalMessageName,
                        result.PayloadContexts?.Count ?? 0,
                        result.SendResult));
                }
                catch (Exception ex)
                {
                    // A delete failure is logged and reported but, unlike a regular processor
                    // failure, is not written to the IC message log; the placeholder Success
                    // result lets the loop continue.
                    string msg = "InteliChartJobRunner Exception processing delete payload DeleteClinicalData for " + processor.OriginalMessageName;
                    _logger.Instance().Error(msg, ex);
                    var errorContext = new cyviRix.Framework.Context.DBContext(_dbContextProvider.DBContext.Server, _dbContextProvider.DBContext.Database);
                    var strStackTrace = new System.Diagnostics.StackTrace(true);
                    cyviRix.FrameworkBO.Util.ErrorReport.ReportException(errorContext, ex, strStackTrace, "InteliChart Processing Error", null, msg);
                }
                // TryAgainLater and NotAuthorized throw out of Run, so the regular processors are
                // skipped for this run.
                switch (result.SendResult)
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
        }
    }
}
