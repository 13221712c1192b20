/*
 * Processes a polled batch of medication refill requests in the same way patient secure messages
 * are handled. ProcessSuccessPollResult deserializes the raw JSON with ConvertToDto and passes
 * each message to ProcessUpdate, or reports the response's error when Success is false. Every
 * message is filed under the fixed refill-request subtype. Each is created in its own object
 * context and saved only when CreateDralanoMessage reports success.
 */
using System;
using FrameworkBO.Server.InteliChart.Infrastructure;
using FrameworkBO.Server.InteliChart.Interfaces;
using FrameworkBO.Server.InteliChart.Messages;
using FrameworkBO.Server.InteliChart.Models;
using cyviRix.Framework.Interfaces;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.ServerLogging.Interfaces;
using cyviRix.Prm.BusinessObject;
using Neo.Extensions;
using Newtonsoft.Json;

namespace FrameworkBO.Server.InteliChart.PayloadsPolling
{
    public class PollMedRefillRequests : InteliChartPollingProcessorBase, IInteliChartPollingProcessor
    {
        private readonly IIcSecureMessageService _icSecureMessageService;

        public PollMedRefillRequests(IIcSecureMessageService icSecureMessageService,
            IAppServerDbContext dbContextProvider,
            IInteliChartLogger logger)
            : base(dbContextProvider, logger, null)
        {
            SendOnce = true;
            _icSecureMessageService = icSecureMessageService;
        }

        public override void ProcessSuccessPollResult(PayloadContext payloadContext)
        {
            try
            {
                // Deserialization failures come back as a result with Success false. The catch
                // below therefore only handles an ArgumentException or JsonException thrown while
                // processing messages, which also ends the loop. Other exception types propagate
                // to the caller.
                var restDtoResult = ConvertToDto(payloadContext.RawReturn);
                if (restDtoResult.Success)
                {
                    foreach (var message in restDtoResult.Messages)
                    {
                        ProcessUpdate(payloadContext, message);
                    }
                }
                else
                {
                    PollingErrorInResponse(payloadContext, restDtoResult.ErrorMessage);
                }
            }
            catch (Exception exception) when (exception is ArgumentException or JsonException)
            {
                Logger.Instance().Error(InstanceId + " Error", exception);
            }
        }

        private void ProcessUpdate(PayloadContext payloadContext, IcMessageDto messageDto)
        {
            // A new context per message, so changes from a failed create are discarded on disposal
            // instead of being saved with another message.
            using var objectContext = DbContextProvider.GetDefaultObjectContext(TraceLocationService.TraceLocation());
            var subTypeId = SystemGuid.PremiumPortalRxRefillRequestMessageSubType;

            if (_icSecureMessageService.CreateDralanoMessage(objectContext, messageDto, subTypeId, payloadContext).Success)
            {
                objectContext.SaveChanges();
            }
        }

        public PollMessagesResponseDto ConvertToDto(string receivedJson)
        {
            try
            {
                // The JSON is deserialized as received, without the non-breaking-space replacement
                // that MessagesFromPatients applies.
                return JsonConvert.DeserializeObject<PollMessagesResponseDto>(
                    receivedJson);
            }
            catch (Exception exception) when (exception is ArgumentException or JsonException)
            {
                return new PollMessagesResponseDto
                {
                    Success = false,
                    ErrorMessage = InstanceId + " Unable to deserialize received message."
                };
            }
        }
    }
}
