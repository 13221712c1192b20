/*
 * Turns SendGrid webhook posts into stored email responses and email status changes.
 * ProcessResponsePacket parses the posted JSON, reserializes each element and hands it to
 * ProcessSingleResponse. That method validates the event through the webhook processing service,
 * stores the raw text in the response repository, and applies the status change through the status
 * change service. A Dropped event whose reason names a provider-side unsubscribe first produces a
 * separate unsubscribe status change, applied before the Dropped one. CreateSampleReturn builds a
 * small string of single-quoted pairs using the webhook's field names.
 */
using cyviRix.FrameworkBO.Repositories.Interfaces;
using cyviRix.FrameworkBO.Services.Email.Interfaces;
using cyviRix.FrameworkBO.Services.Email.Models;
using cyviRix.FrameworkBO.Services.Email.SendGrid.Interfaces;
using Newtonsoft.Json;
using System;
using ISendGridWebHookResponse = cyviRix.FrameworkBO.Services.Email.SendGrid.ISendGridWebHookResponse;
using ISendGridEmailResponseProcessingService = cyviRix.FrameworkBO.Services.Email.SendGrid.Interfaces.ISendGridEmailResponseProcessingService;

namespace FrameworkBO.Server.Email.Providers.SendGrid
{
    public class SendGridEmailResponseProcessingService : ISendGridEmailResponseProcessingService
    {
        private readonly IEmailResponseRepository _emailResponseRepository;
        private readonly IEmailStatusRepository _emailStatusRepository;
        private readonly ISendGridWebHookResponseProcessingService _sendGridWebHookResponseProcessingService;
        private readonly IEmailStatusChangeService _emailStatusChangeService;

        public const string TestReponse = "";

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
            // Deserialized without a target type, so the packet's elements are walked as dynamic
            // JSON tokens.
            dynamic sendGridWebHookResponses = JsonConvert.DeserializeObject(sendGridWebHookResponsePacket);

            foreach (var eachResponse in sendGridWebHookResponses)
            {
                // Each token is serialized back to its own JSON string, so the single-event path
                // gets the raw text it stores in the response repository.
                string response = (string)JsonConvert.SerializeObject(eachResponse);

                // Webhook-driven changes carry a fixed note and Guid.Empty as the modifier id.
                ProcessSingleResponse(response, "Email Service Provider", System.Guid.Empty);
            }
        }

        public ISendGridWebHookResponse ProcessSingleResponse(string sendGridWebHookResponseString,
                                                              string note,
                                                              System.Guid modifiedByUid)
        {
            var sendGridWebHookResponse = _sendGridWebHookResponseProcessingService.Process(sendGridWebHookResponseString);

            // Events that fail validation return null, and nothing is stored or changed for them.
            if (!sendGridWebHookResponse.IsValid)
            {
                return null;
            }

            var statusChangeRequest = sendGridWebHookResponse.StatusChangeRequest;
            // The note is set on the request before the unsubscribe copy is built, so both status
            // changes carry it.
            statusChangeRequest.Note = note;

            // Stores the raw event text under a fresh id, linked to the tracking uid and provider
            // time, before any status change runs. The raw response is therefore kept even if
            // status processing throws.
            _emailResponseRepository.CreateEmailResponse(Guid.NewGuid(), statusChangeRequest.EmailTrackingUid, sendGridWebHookResponseString, statusChangeRequest.ProviderProcessedTime);

            // Check to see if this response was an unsubscription from the provider.  If so, force the email to be unsubscribed.
            if (statusChangeRequest.Status == EmailStatusEnum.Dropped)
            {
                var unsubscribeChangeRequest = CreateUnsubscribeChangeRequestFromDropped(statusChangeRequest);
                // The unsubscribe change is applied before the Dropped change itself. Reasons that
                // match neither unsubscribe text give null, and then only the Dropped change runs.
                if (unsubscribeChangeRequest != null) { _emailStatusChangeService.ProcessDetail(_emailStatusRepository, unsubscribeChangeRequest, modifiedByUid); }
            }

            _emailStatusChangeService.ProcessDetail(_emailStatusRepository,
                                                    statusChangeRequest,
                                                    modifiedByUid);

            // Set only after both status changes have run without throwing.
            sendGridWebHookResponse.HasBeenSentToNotificationListener = true;

            return sendGridWebHookResponse;
        }

        private static EmailStatusChangeRequest CreateUnsubscribeChangeRequestFromDropped(EmailStatusChangeRequest droppedRequest)
        {
            // Guards again, so the method gives null for any non-Dropped request no matter where
            // it is called from.
            if (droppedRequest.Status != EmailStatusEnum.Dropped) { return null; }

            EmailStatusEnum unsubscriptionTypeStatus;
            // Reason is matched by substring, and "Unsubscribed Address" is checked first, so a
            // reason containing both texts maps to URLUnsubscribe.
            if (droppedRequest.Reason.Contains("Unsubscribed Address")) { unsubscriptionTypeStatus = EmailStatusEnum.URLUnsubscribe; }
            else if (droppedRequest.Reason.Contains("Group Unsubscribe")) { unsubscriptionTypeStatus = EmailStatusEnum.GroupUnsubscribe; }
            else { return null; }

            // Copies the tracking, address, group, callback and timing fields from the dropped
            // request, so the unsubscribe applies to the same email; only Reason and Status
            // differ.
            return new EmailStatusChangeRequest
            {
                CallbackDefinition = droppedRequest.CallbackDefinition,
                EmailAddress = droppedRequest.EmailAddress,
                EmailTrackingUid = droppedRequest.EmailTrackingUid,
                Note = droppedRequest.Note,
                ProviderProcessedTime = droppedRequest.ProviderProcessedTime,
                Reason = "Dropped Due To Unsubscribe On Provider Side",
                Status = unsubscriptionTypeStatus,
                NotificationSendGroup = droppedRequest.NotificationSendGroup
            };
        }

        public static string CreateSampleReturn(Guid? prmTrackingUid,
                                                string email,
                                                EmailStatusEnum emailStatus)
        {
            var prmEmailTrackingUid = prmTrackingUid.HasValue ? $"'PrmEmailTrackingUid':'{prmTrackingUid.Value}'" : "";
            var emailPair = email != null ? "'email':'" + email + "'" : "";
            var eventPair = emailStatus != EmailStatusEnum.Unknown ? "'event':'" + emailStatus.ToString() + "'" : "";

            var retParams = String.Join(",", new[] { prmEmailTrackingUid, emailPair, eventPair });

            retParams = "{" + retParams + "}";

            return retParams;
        }
    }
}
