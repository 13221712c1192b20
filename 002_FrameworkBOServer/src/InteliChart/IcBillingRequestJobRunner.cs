/*
 * Works through a batch of unprocessed billing requests from the queue and records an outcome on
 * each one. Run loads pending requests through one object context. For each request it asks the
 * processor factory for a handler matched by the request name and sends the request parameters
 * through the request processor service. It writes the outcome back with ApplyResult and then
 * SaveChanges, so each request's result is committed before the next one starts. A request with no
 * handler is marked failed; an exception marks it failed, is saved, and is then rethrown, which
 * ends the run.
 */
using cyviRix.Framework.Interfaces;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.ServerLogging.Interfaces;
using FrameworkBO.Server.InteliChart.Infrastructure;
using FrameworkBO.Server.InteliChart.Interfaces;
using FrameworkBO.Server.InteliChart.Payloads;
using Neo.Core;
using System;
using cyviRix.Prm.BusinessObject;
using FrameworkBO.Server.Interfaces.InteliChart;
using FrameworkBO.Server.InteliChart.Models;

namespace FrameworkBO.Server.InteliChart
{
    public class IcBillingRequestJobRunner: IIcBillingRequestJobRunner
    {
        private readonly IIcBillingRequestQueueService _billingRequestQueueService;
        private readonly IInteliChartRequestProcessorFactory _requestProcessorFactory;
        private readonly IRequestProcessorService _requestProcessorService;
        private readonly IAppServerDbContext _appServerDbContext;
        private readonly IInteliChartLogger _logger;

        public IcBillingRequestJobRunner(
            IcBillingRequestQueueService billingRequestQueueService, 
            IInteliChartRequestProcessorFactory requestProcessorFactory,
            IRequestProcessorService requestProcessorService,
            IAppServerDbContext appServerDbContext,
            IInteliChartLogger logger)
        {
            _billingRequestQueueService = billingRequestQueueService;
            _requestProcessorFactory = requestProcessorFactory;
            _requestProcessorService = requestProcessorService;
            _appServerDbContext = appServerDbContext;
            _logger = logger;
        }

        public void Run(int maxRequestsPerRun)
        {
            // The one context serves every request in the batch and is disposed when the loop
            // finishes or an exception escapes it.
            using (var objectContext = _appServerDbContext.GetDefaultObjectContext(TraceLocationService.TraceLocation()))
            {
                // The limit is passed to the queue service unchanged; with no pending requests the
                // loop body never runs.
                var requestList = _billingRequestQueueService.GetRequestsNotProcessed(objectContext, maxRequestsPerRun);

                foreach (var request in requestList)
                {
                    try
                    {
                        ProcessBillingRequest(objectContext, request);
                    }
                    catch (Exception e)
                    {
                        // The failure is recorded and saved before the rethrow, so the failed
                        // request keeps its state while the rest of this batch is left for a later
                        // run.
                        HandleProcessingException(objectContext, request, e);
                        throw;
                    }
                }
            }
        }

        private void ProcessBillingRequest(ObjectContext objectContext, IcBillingRequestQueue request)
        {
            // The factory resolves by request name and returns the processor and its configuration
            // as a pair; both are needed by Send, so a missing half is handled like a missing
            // handler.
            var (requestProcessor, icRequestProcessorDto) = _requestProcessorFactory.GetInstance(request.Name);

            if (requestProcessor != null && icRequestProcessorDto != null)
            {
                var applyResultOptions = SendRequest(requestProcessor, icRequestProcessorDto, request);
                _billingRequestQueueService.ApplyResult(request, applyResultOptions);
                objectContext.SaveChanges();
            }
            else
            {
                _logger.Instance().Error(
                    $"Billing request factory returned null for request '{request.Name}'.");
                
                // IsProcessed false together with IsFailed true marks the request failed rather
                // than leaving it pending, and the error names the unmatched request.
                var applyResultOptions = new ApplyResultOptions
                {
                    IsProcessed = false,
                    IsFailed = true,
                    Error = $"No billing request handler found for '{request.Name}'"
                };
                _billingRequestQueueService.ApplyResult(request, applyResultOptions);
                objectContext.SaveChanges();
                
            }
        }

        private ApplyResultOptions SendRequest(IInteliChartRequestProcessor requestProcessor, IcProcessorDto icRequestProcessorDto, IcBillingRequestQueue request)
        {
            // Only SendResult decides the outcome: Success marks the request processed, and any
            // other value marks it failed. For request 'X' with failure message 'bad data' and
            // reject reason 'R', the error reads "Error processing billing request 'X' - bad data
            // LocalRejectReason: R". DiagnosticMessage is copied in both branches.
            var result = _requestProcessorService.Send(requestProcessor, icRequestProcessorDto, request.RequestParameters);
            ApplyResultOptions applyResultOptions;
            
            if (result.SendResult == SendResponseResultType.Success)
             applyResultOptions = new ApplyResultOptions
             {
                 IsProcessed = true,
                 IsFailed = false,
                 DiagnosticMessage = result.DiagnosticMessage
             };
            else
                applyResultOptions = new ApplyResultOptions
                {
                    IsProcessed = false,
                    IsFailed = true,
                    Error = $"Error processing billing request '{request.Name}' - {result.FailureInResponseDataMessage} LocalRejectReason: {result.LocalRejectReason}",
                    DiagnosticMessage = result.DiagnosticMessage
                };

            return applyResultOptions;
        }

        private void HandleProcessingException(ObjectContext objectContext, IcBillingRequestQueue request, Exception ex)
        {
            _logger.Instance().Error($"Error processing billing request '{request.Name}': {ex.Message}", ex);
            // The short message goes to Error and the full ToString text, which includes the stack
            // trace, goes to DiagnosticMessage.
            var applyResultOptions = new ApplyResultOptions
            {
                IsProcessed = false,
                IsFailed = true,
                Error = ex.Message,
                DiagnosticMessage = ex.ToString()
            };
            _billingRequestQueueService.ApplyResult(request, applyResultOptions);
            objectContext.SaveChanges();
        }
    }
}
