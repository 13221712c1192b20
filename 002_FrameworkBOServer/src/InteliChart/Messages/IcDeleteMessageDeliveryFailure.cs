/*
 * Logs an error when a message could not be deleted in the patient portal.
 * DeleteMessageDeliveryFailed opens its own object context and looks the message up. It rebuilds
 * the portal message DTO from the XML on the message's survey record and writes a single error
 * line with the send time, recipient, sender, subject and uid. If the message, its survey record
 * or the XML parse is missing or fails, nothing is logged. No data is changed or saved.
 */
using System;
using System.Linq;
using System.Text;
using cyviRix.FrameworkBO.InteliChart.Models;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.ServerLogging.Interfaces;
using cyviRix.Prm.BusinessObject;
using Neo.Core;

namespace FrameworkBO.Server.InteliChart.Messages {
    public class IcDeleteMessageDeliveryFailure : IIcDeleteMessageDeliveryFailure {
        private readonly IAppServerDbContext _dbContextProvider;
        private readonly IIcMessageLookupService _messageLookupService;
        private readonly IInteliChartLogger _logger;

        public IcDeleteMessageDeliveryFailure(IAppServerDbContext dbContextProvider,
            IIcMessageLookupService messageLookupService, IInteliChartLogger logger) {
            _dbContextProvider = dbContextProvider;
            _messageLookupService = messageLookupService;
            _logger = logger;
        }

        public void DeleteMessageDeliveryFailed(Guid messageUid) {
            using (var objectContext = _dbContextProvider.GetDefaultObjectContext("MessageDeliveryFailed")) {
                // The Message element of the tuple is not needed here, so only the DTO and the
                // formatted time are kept.
                var (icMessage, _, messageCreationDateTime) = GetOriginalMessage(objectContext, messageUid);
                if (icMessage == null) {
                    return;
                }

                _logger.Instance().ErrorFormat("{0} Failed {1} {2}", GetType().Name,
                    CreateMessageDescription("", icMessage, messageCreationDateTime), messageUid);
            }
        }

        private string CreateMessageDescription(string header, IcPatientPortalMessageDto messageDto,
            string messageCreationDateTime) {
            // The header becomes the start of the text, so the description is always appended
            // after it; this class passes an empty header.
            var stringBuilder = new StringBuilder(header);
            stringBuilder.Append("Unable to Delete Message in Patient Portal: sent at " + messageCreationDateTime +
                                 " To: " + messageDto.ToList[0]?.ToName);
            stringBuilder.Append(" From: " + messageDto.From?.FromName);
            stringBuilder.Append(" Subject: " + messageDto.MessageHeader?.Text);
            return stringBuilder.ToString();
        }

        private (IcPatientPortalMessageDto messageDto, Message message, string messageCreationDateTime)
            GetOriginalMessage(ObjectContext objectContext, Guid messageUid) {
            var message = _messageLookupService.GetMessage(objectContext, messageUid);
            var messageSurvey = message?.MessageSurveyMessage;
            // A missing message or survey record is reported as a null DTO, and the caller then
            // skips logging.
            if (messageSurvey == null) {
                return (null, message, null);
            }

            try {
                var message2 = IcPatientPortalMessageDtoHelper.FromXml(messageSurvey.MessageXml);
                // The creation time is converted to local time and formatted as
                // month/day/four-digit year with 12-hour clock and an AM/PM marker.
                var messageCreationDateTime = message.CreatedDateTime.ToLocalTime().ToString("M/d/yyyy h:mm:ss tt");
                return (message2, message, messageCreationDateTime);
            }
            catch {
                return (null, message, null);
            }
        }
    }
}
