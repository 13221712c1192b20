/*
 * Base for processors that build a PayloadContext from an IcProcessorDto, hand it to the web
 * client and can then stamp a review date. Send runs fixed steps: build through the two-argument
 * CreatePayload, stop on null or local rejection, send, store the result on the context, and
 * update the review date with local time when asked. Derived classes override CreatePayload to
 * fill the payload. The base builds an empty PayloadMessageBase with an empty MessageObjectId.
 */
using System;
using FrameworkBO.Server.InteliChart.Interfaces;
using FrameworkBO.Server.InteliChart.Models;
using cyviRix.FrameworkBO.ServerLogging.Interfaces;

namespace FrameworkBO.Server.InteliChart.Payloads
{
    public abstract class IcRequestProcessorBase : CommonProcessorBase
    {
        private readonly IInteliChartWebClient _dravaToWebClient;
        protected readonly IInteliChartLogger Logger;
        private readonly IIcReviewDateService _reviewDateService;

        protected IcRequestProcessorBase(IInteliChartWebClient dravaToWebClient, IInteliChartLogger logger, IIcReviewDateService reviewDateService)
        {
            _dravaToWebClient = dravaToWebClient;
            Logger = logger;
            _reviewDateService = reviewDateService;
        }

        public virtual PayloadContext CreatePayload(IcProcessorDto icProcessorDto, string parameters)
        {
            // The default ignores parameters, so a subclass that overrides only the one-argument
            // overload still takes effect in Send.
            return CreatePayload(icProcessorDto);
        }

        public virtual PayloadContext CreatePayload(IcProcessorDto icProcessorDto)
        {
            var payload = new PayloadContext(icProcessorDto)
            {
                MessageObjectId = Guid.Empty, 
                DiagnosticMessage = CreateDiagnosticMessage(),
                Payload = new PayloadMessageBase()
            };

            return payload;
        }
        
        public virtual PayloadContext Send(IcProcessorDto icProcessorDto, string parameters, bool updateTransactedRow = false)
        {
            //Step 1 Create A Payload
            var payloadContext = CreatePayload(icProcessorDto, parameters);
            // When an override returns null, Send returns null without sending or updating the
            // review date.
            if (payloadContext == null)
            {
                return null;
            }

            //Step 1a Quit IF Rejected
            if (payloadContext.IsLocalReject)
            {
                return payloadContext;
            }

            //Step 2 Send
            var sendResult = SendPayloadContext(payloadContext);
            payloadContext.SendResult = sendResult;

            // Step 3 Update Transacted Row After Processing
            if (updateTransactedRow)
            {
                // Runs after the send whatever SendResult holds, stamping local time rather than
                // UTC.
                UpdateReviewDate(payloadContext, DateTime.Now);
            }

            return payloadContext;
        }

        public virtual SendResponseResultType SendPayloadContext(PayloadContext payloadContext)
        {
            // Passes false for returnIfThrottled, the same default that SendPayloadOnDemand uses.
            var sendResult = _dravaToWebClient.SendPayload(payloadContext, false);

            return sendResult;
        }

        protected void SendPayloadOnDemand(PayloadContext payloadContext, bool returnIfThrottled = false)
        {
            Logger.Instance().DebugFormat("Send Payload START: {0} returnIfThrottled {1}", InstanceId,
                returnIfThrottled);

            // This count only feeds the completion log. It is 1 when the context was not accepted
            // and nothing was sent, otherwise 0. When nothing is sent, SendResult keeps its
            // previous value.
            var setLocalRejectedCount = 0;
            if (payloadContext.IsAccepted)
            {
                payloadContext.SendResult = _dravaToWebClient.SendPayload(payloadContext, returnIfThrottled);
            }
            else
                setLocalRejectedCount++;

            Logger.Instance().DebugFormat("Send Payload COMPLETE: {0} SetLocalRejected Count {1} SendResult {2}",
                InstanceId, setLocalRejectedCount, payloadContext.SendResult);
        }

        public void UpdateReviewDate(PayloadContext payloadContext, DateTime transmittedDate)
        {
            _reviewDateService.UpdateReviewDate(payloadContext, transmittedDate, true);
        }

        private string CreateDiagnosticMessage()
        {
            return $@"IcRequestProcessor - Sending {InstanceId} Request";
        }
    }
}
