/*
 * Turns a polled JSON batch of patient secure messages into stored messages.
 * ProcessSuccessPollResult deserializes the raw response through ConvertToDto and hands each
 * message to ProcessUpdate. When Success is false it reports the response's error through
 * PollingErrorInResponse instead. Each message gets its own object context, and its changes are
 * saved only when CreateDralanoMessage reports success, so a rejected message leaves the others
 * untouched. The message subtype comes from the subject mapper, with the general-question subtype
 * as the fallback.
 */
using System;
using Neo.Extensions;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.ServerLogging.Interfaces;
using cyviRix.Prm.BusinessObject;
using Newtonsoft.Json;
using FrameworkBO.Server.InteliChart.Infrastructure;
using FrameworkBO.Server.InteliChart.Interfaces;
using FrameworkBO.Server.InteliChart.Messages;
using FrameworkBO.Server.InteliChart.Models;

namespace FrameworkBO.Server.InteliChart.PayloadsPolling
{
    public class MessagesFromPatients : InteliChartPollingProcessorBase, IInteliChartPollingProcessor
    {
        private readonly IIcSecureMessageService _icSecureMessageService;
        private readonly IIcMessageSubjectToSubtypeMapper _subjectToSubTypeMapper;

        public MessagesFromPatients(IIcSecureMessageService icSecureMessageService, IAppServerDbContext dbContextProvider,
            IIcMessageSubjectToSubtypeMapper subjectToSubTypeMapper, IInteliChartLogger logger)
            : base(dbContextProvider, logger, null)
        {
            SendOnce = true;
            _icSecureMessageService = icSecureMessageService;
            _subjectToSubTypeMapper = subjectToSubTypeMapper;
        }

        public override void ProcessSuccessPollResult(PayloadContext payloadContext)
        {
            try
            {
                // ConvertToDto already turns deserialization failures into a result with Success
                // false. The catch below therefore only sees an ArgumentException or JsonException
                // raised while messages are being processed. Such an exception ends the loop
                // early, and messages handled before it stay saved.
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
        /// <summary>
        /// Example: a subject the mapper does not know comes back as Guid.Empty, and the message is
        /// filed under the general-question subtype instead.
        /// </summary>
        private Guid GetMessageSubType(IcMessageDto messageDto)
        {
            var messageSubType = _subjectToSubTypeMapper.GetSubType(messageDto.Subject);

            return messageSubType != Guid.Empty
                ? messageSubType
                : SystemGuid.PremiumPortalGeneralQuestionMessageSubType;
        }

        private void ProcessUpdate(PayloadContext payloadContext, IcMessageDto messageDto)
        {
            // A fresh context per message; disposing it at the end of the method drops any unsaved
            // changes left by a failed create.
            using var objectContext = DbContextProvider.GetDefaultObjectContext(TraceLocationService.TraceLocation());
            var subTypeId = GetMessageSubType(messageDto);

            if (_icSecureMessageService.CreateDralanoMessage(objectContext, messageDto, subTypeId, payloadContext).Success)
            {
                objectContext.SaveChanges();
            }
        }

        /// <summary>
        /// The replacement runs over the whole JSON text, so non-breaking spaces inside string
        /// values such as subjects and bodies also become plain spaces.
        /// </summary>
        public PollMessagesResponseDto ConvertToDto(string receivedJson)
        {
            try
            {
                return JsonConvert.DeserializeObject<PollMessagesResponseDto>(
                    // Replace non-breaking spaces with regular spaces before deserializing
                    receivedJson.Replace('\u00A0', ' '));
            }
            catch (Exception exception) when (exception is ArgumentException or JsonException)
            {
                // The fallback result sends the caller down the PollingErrorInResponse path
                // instead of throwing.
                return new PollMessagesResponseDto
                {
                    Success = false,
                    ErrorMessage = InstanceId + " Unable to deserialize received message."
                };
            }
        }
    }
}
