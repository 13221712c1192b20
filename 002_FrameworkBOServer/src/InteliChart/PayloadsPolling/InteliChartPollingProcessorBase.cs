/*
 * Shared base for the polling processors. It holds the database context provider and logger that
 * subclasses use and builds the outgoing poll request. It also gives subclasses two error paths:
 * PollingErrorInResponse, for a response that reports failure, and PollingRequestError, which only
 * logs. Subclasses supply ProcessSuccessPollResult to read the raw response.
 */
using System;
using FrameworkBO.Server.InteliChart.Extensions;
using FrameworkBO.Server.InteliChart.Interfaces;
using FrameworkBO.Server.InteliChart.Models;
using FrameworkBO.Server.InteliChart.Payloads;
using cyviRix.Framework.Util;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.ServerLogging.Interfaces;

namespace FrameworkBO.Server.InteliChart.PayloadsPolling
{
    public abstract class InteliChartPollingProcessorBase : CommonProcessorBase
    {
        protected readonly IAppServerDbContext DbContextProvider;
        protected readonly IInteliChartLogger Logger;
        public bool SendOnce { get; set; }

        protected InteliChartPollingProcessorBase(IAppServerDbContext dbContextProvider, IInteliChartLogger logger, string instanceId = null)
        {
            DbContextProvider = dbContextProvider;
            Logger = logger;
        }

        /// <summary>
        /// The request body is always a fresh, empty PollUpdatesRequestDto, so every poll sends the
        /// same body whatever icProcessorDto holds.
        /// </summary>
        public virtual PayloadContext CreatePayload(IcProcessorDto icProcessorDto)
        {
            var requestDto = new PollUpdatesRequestDto();
            return new PayloadContext(icProcessorDto)
            {
                MessageObjectId = Guid.Empty,
                DiagnosticMessage = CreateDiagnosticMessage(),
                Payload = requestDto
            };
        }

        public virtual PayloadContext CreatePayload(IcProcessorDto icProcessorDto, string parameters)
        {
            //ignore parameters..
            return CreatePayload(icProcessorDto);
        }

        public abstract void ProcessSuccessPollResult(PayloadContext payloadContext);

        public virtual void PollingRequestError(PayloadContext payloadContext)
        {
            // RawReturn goes through Truncate(1000) behind a null-conditional operator, so a null
            // response is logged as an empty string instead of throwing.
            Logger.Instance().Error($"Send {InstanceId} Polling Request Error, HttpStatusCode {payloadContext.StatusCode} " +
                                $"IcMessageLogUid: {payloadContext.IcMessageLogUid} " +
                                $"RawSend {payloadContext.RawSend} RawReturn: {payloadContext.RawReturn?.Truncate(1000)}");
        }

        protected virtual string CreateDiagnosticMessage()
        {
            // An InstanceId of A gives "Polling - Sending A Request".
            return "Polling - Sending " + InstanceId + " Request";
        }

        protected virtual void PollingErrorInResponse(PayloadContext payloadContext, string errorMessage)
        {
            Logger.Instance().Error($"Send {InstanceId} Polling Response Error, ErrorMessage: {errorMessage} " +
                                    $"IcMessageLogUid: {payloadContext.IcMessageLogUid} " +
                                    $"SendResult: {payloadContext.SendResult}");

            // Records one failed result under the Unknown id type with Guid.Empty, so the failure
            // is tracked on the payload even though no specific record id is known.
            var validationResult = new UpdateValidationResult(false) { IsSuccess = false, ResultMessage = errorMessage };
            validationResult.AddId(VendorUpdateIdType.Unknown, Guid.Empty);
            payloadContext.AddPayloadUpdateIdentifier(validationResult, PollingDetailsUpdateType.Unknown);
            // Only a Success result is downgraded to Failure; any other send result already set is
            // left as it is.
            if (payloadContext.SendResult == SendResponseResultType.Success)
            {
                payloadContext.SendResult = SendResponseResultType.Failure;
            }
        }
    }
}
