/*
 * Turns SendGrid webhook payloads into stored email responses and status changes.
 * ProcessResponsePacket splits a packet into single events and sends each one through
 * ProcessSingleResponse. ProcessSingleResponse parses the event with the webhook processing
 * service, stops if it is invalid, stores the raw text, and hands the status change to the status
 * change service. A Dropped event whose reason names an unsubscribe first produces an extra
 * Unsubscribe or Group_Unsubscribe status. CreateSampleReturn builds a single-event string with
 * the same field names.
 */
using System;
using Newtonsoft.Json;
using cyviRix.FrameworkBO.Repositories.Interfaces;
using cyviRix.FrameworkBO.Services.Email.SendGrid.Interfaces;
using log4net;

namespace cyviRix.FrameworkBO.Services.Email.SendGrid
{
    public class SendGridEmailResponseProcessingService : ISendGridEmailResponseProcessingService
    {
        public const string TestReponse = ""; 

        private readonly ISendGridWebHookResponseProcessingService _sendGridWebHookResponseProcessingService;

        private readonly IEmailResponseRepository _emailResponseRepository;

        private readonly IEmailStatusRepository _emailStatusRepository;

        private readonly IEmailStatusChangeService _emailStatusChangeService;


        public SendGridEmailResponseProcessingService(IEmailResponseRepository emailResponseRepository,
            IEmailStatusRepository emailStatusRepository,
            ISendGridWebHookResponseProcessingService sendGridWebHookResponseProcessingService,
            IEmailStatusChangeService emailStatusChangeService)
        {
            _emailResponseRepository = emailResponseRepository;
            _emailStatusRepository = emailStatusRepository;
            _sendGridWebHookResponseProcessingService = sendGridWebHookResponseProcessingService;
            _emailStatusChangeService = emailStatusChangeService;
        }

        public void ProcessResponsePacket(string sendGridWebHookResponsePacket)
        {
            dynamic deSerializedValues = JsonConvert.DeserializeObject(sendGridWebHookResponsePacket);

            // The result of each single call is ignored, so invalid events in a packet are skipped
            // without any signal.
            foreach (var emailStats in deSerializedValues)
            {
                // Serialize it back again as an individual piece
                string individualEmailStatsConent = JsonConvert.SerializeObject(emailStats);
                // Events from a packet all get this fixed note and Guid.Empty as the modifier.
                ProcessSingleResponse(individualEmailStatsConent, "Email Service Provider", Guid.Empty);
            }
        }

        public ISendGridWebHookResponse ProcessSingleResponse(string sendGridWebHookResponseString,
            string note, Guid modifiedByUid)
        {
            ISendGridWebHookResponse sendGridWebHookResponse =
                _sendGridWebHookResponseProcessingService.Process(sendGridWebHookResponseString);

            // An invalid response returns null before anything is stored.
            if (!sendGridWebHookResponse.IsValid)
            {
                return null;
            }

            var emailStatusChangeRequest = sendGridWebHookResponse.StatusChangeRequest;

            // The note is set before the unsubscribe request is derived, so that request copies it
            // too.
            emailStatusChangeRequest.Note = note;

            // The raw event text is stored before any status is recorded, keyed by the tracking id
            // from the parsed request.
            _emailResponseRepository.CreateEmailResponse(Guid.NewGuid(),
                emailStatusChangeRequest.EmailTrackingUid,
                sendGridWebHookResponseString, emailStatusChangeRequest.ProviderProcessedTime);

            // For an unsubscribe-related drop, the unsubscribe status is recorded and dispatched
            // before the Dropped status itself.
            if (emailStatusChangeRequest.Status == Models.EmailStatusEnum.Dropped)
            {
                var unsubscribeChangeRequest = CreateUnsubscribeChangeRequestFromDropped(emailStatusChangeRequest);

                if (unsubscribeChangeRequest != null)
                {
                    _emailStatusChangeService.ProcessDetail(_emailStatusRepository, unsubscribeChangeRequest, modifiedByUid);
                }
            }

            _emailStatusChangeService.ProcessDetail(_emailStatusRepository, emailStatusChangeRequest, modifiedByUid);

            sendGridWebHookResponse.HasBeenSentToNotificationListener = true;

            return sendGridWebHookResponse;
        }

        private static Models.EmailStatusChangeRequest CreateUnsubscribeChangeRequestFromDropped(Models.EmailStatusChangeRequest droppedRequest)
        {
            if (droppedRequest.Status != Models.EmailStatusEnum.Dropped)
            {
                return null;
            }

            Models.EmailStatusEnum unsubscribeStatus;
            // Reason must be non-null, since Contains is called on it directly. Matching is by
            // case-sensitive substring, and "Unsubscribed Address" is checked first, so a reason
            // containing both phrases yields Unsubscribe. Any other reason returns null, and then
            // only the Dropped status is processed.
            if (droppedRequest.Reason.Contains("Unsubscribed Address"))
            {
                unsubscribeStatus = Models.EmailStatusEnum.Unsubscribe;
            }
            else if (droppedRequest.Reason.Contains("Group Unsubscribe"))
            {
                unsubscribeStatus = Models.EmailStatusEnum.Group_Unsubscribe;
            }
            else
            {
                return null;
            }

            // Copies everything from the dropped request except Reason and Status, so callbacks
            // and the send group follow the same path.
            var unsubscribeRequest = new Models.EmailStatusChangeRequest
            {
                CallbackDefinition = droppedRequest.CallbackDefinition,
                EmailAddress = droppedRequest.EmailAddress,
                EmailTrackingUid = droppedRequest.EmailTrackingUid,
                Note = droppedRequest.Note,
                ProviderProcessedTime = droppedRequest.ProviderProcessedTime,
                Reason = "Dropped Due To Unsubscribe On Provider Side",
                Status = unsubscribeStatus,
                NotificationSendGroup = droppedRequest.NotificationSendGroup
            };

            return unsubscribeRequest;
        }

        public static string CreateSampleReturn(Guid? prmTrackingUid, string email, Models.EmailStatusEnum emailStatus)
        {
            string trackUid =
                prmTrackingUid != null
                ? string.Format("'PrmEmailTrackingUid':'{0}'", prmTrackingUid.Value)
                : "";

            string emailAddress =
                email != null
                ? "'email':'" + email + "'"
                : "";

            string eventString =
                emailStatus != cyviRix.FrameworkBO.Services.Email.Models.EmailStatusEnum.Unknown
                ? "'event':'" + emailStatus + "'"
                : "";

            string intermediary = string.Join(",",
                    trackUid,
                    emailAddress,
                    eventString
                );

            intermediary = "{" + intermediary + "}";

            return intermediary;
        }

    }


}
