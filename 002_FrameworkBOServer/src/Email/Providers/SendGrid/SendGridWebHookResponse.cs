/*
 * Turns one raw webhook JSON payload into an EmailStatusChangeRequest and collects problems in a
 * list instead of throwing. The constructor only stores the JSON and the two dependencies. Process
 * must run before IsValid or StatusChangeRequest mean anything, because it creates both the error
 * list and the request. It reads the tracking uid, email, event and timestamp, then, depending on
 * the parsed status, the group id and the reason; each Eval method writes into the shared request
 * or appends to Errors. Only when nothing was recorded does it ask the tracking service for the
 * listener callback, which can add a final error.
 */
using cyviRix.FrameworkBO.Repositories.Interfaces;
using cyviRix.FrameworkBO.Services.Email.Interfaces;
using cyviRix.FrameworkBO.Services.Email.Models;
using cyviRix.FrameworkBO.Repositories.Models;
using cyviRix.Framework.Util;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using ISendGridWebHookResponse = cyviRix.FrameworkBO.Services.Email.SendGrid.ISendGridWebHookResponse;

namespace FrameworkBO.Server.Email.Providers.SendGrid
{
    /// <summary>
    /// Verification and parsing for incoming responses from SendGrid
    /// </summary>
    public class SendGridWebHookResponse : ISendGridWebHookResponse
    {
        private readonly IEmailTrackingService _emailTrackingService;
        private readonly IEmailUnsubscribeGroupRepository _emailUnsubscribeGroupRepository;

        /// <summary>
        /// Nothing is parsed or checked here; all validation waits for Process.
        /// </summary>
        internal SendGridWebHookResponse(IEmailTrackingService emailTrackingService, IEmailUnsubscribeGroupRepository emailUnsubscribeGroupRepository, string rawJson)
        {
            this._emailTrackingService = emailTrackingService;
            this._emailUnsubscribeGroupRepository = emailUnsubscribeGroupRepository;
            this.RawJson = rawJson;
        }

        //JSON
        //https://stackoverflow.com/questions/60274274/how-to-deserialize-json-file-in-c-sharp
        // [{
        //    "timestamp": 1613043340,
        //    "event": "bounce",
        //    "category": [
        //        "iPartial_Eligibility"
        //    ],
        //    "MessageID": "_buz_Hy6SuS8utqJtfFBbg.filter0001p1iad2-3139-60109503-3.2",
        //    "Body": "{\n    \"PatientName\": \"\",\n    \"PatientAddress\": \"\",\n    \"PatientCity\": \"\",\n    \"PatientZipCode\": \"\",\n    \"PatientState\": \"\",\n    \"PatientPhone\": \"\",\n    \"PatientFacility\": \"\"\n}",
        //    "type": "blocked",
        //    "_net_email_tracking_uid": "14B0AE164AD5470190721A38BFC77BEB"
        //}, {
        //    "status":"4.0.0",
        //    "sg_event_id":"a1nL1wQrQkangWXqiJuCUA",
        //    "sg_message_id":"35F4__L7RaKDWdMONAv2fA.filter0030p1mdw1-32770-5F432996-2D.1",                //This one without the filter we get a response to support with x-message-id as additional header
        //    "smtp-id":"<000000000000364d.5f43298e.k03.6cea27ac@smtp.mailfrom.com>",
        //    "reason":"4.1.2 <non_existent_subdomain.mailfrom.com>: Recipient address rejected: Domain not found",
        //    "event":"deferred",
        //    "category":[
        //       "Incident Report Response",
        //       "cat facts"
        //    ],
        //    "email":"non_existent_subdomain@mailfrom.com",
        //    "attempt":"1",
        //    "PrmEmailTrackingUid": "36FF2C108D4B4FEE8CD18D530B3BA08C"
        // }]

        public string RawJson { get; }

        /// <summary>
        /// Null until Process runs. Each failed check appends one message and processing continues,
        /// so one payload can yield several messages.
        /// </summary>
        public List<string> Errors { get; private set; }

        public bool IsValid
        {
            get
            { 
                // False both before Process has run, while Errors is still null, and after it
                // whenever any message was added.
                return this.Errors != null && this.Errors.Count == 0;
            }   
        }

        internal void Process()
        {
            // Both are recreated on every call, so running Process again discards earlier results.
            this.Errors = new List<string>();
            this.StatusChangeRequest = new EmailStatusChangeRequest();
            if (string.IsNullOrEmpty(this.RawJson))
            {
                this.Errors.Add("ResponseString is not in a valid format");
                return;
            }
            {
                // Dynamic member access on the parsed object gives null for an absent key, which
                // each Eval method treats as missing; @event is needed because event is a C#
                // keyword.
                dynamic contentObject = JsonConvert.DeserializeObject(this.RawJson);
                EvalEmailTrackingUid(contentObject.PrmEmailTrackingUid);
                EvalEmailAddress(contentObject.email);
                EvalStatus(contentObject.@event);
                EvalProviderProcessedTime(contentObject.timestamp);
                // The group id is read only for these three statuses, where a missing asm_group_id
                // counts as an error; for any other status it is ignored.
                if (this.StatusChangeRequest.Status == EmailStatusEnum.Unsubscribe
                    || this.StatusChangeRequest.Status == EmailStatusEnum.Deferred
                    || this.StatusChangeRequest.Status == EmailStatusEnum.Bounced)
                {
                    EvalStatusExtension(contentObject.asm_group_id);
                }
                // Reason is read only for Bounced and GroupResubscribe; for other statuses the
                // request's Reason is not set here.
                if (this.StatusChangeRequest.Status == EmailStatusEnum.Bounced
                    || this.StatusChangeRequest.Status == EmailStatusEnum.GroupResubscribe)
                {
                    EvalReason(contentObject.reason);
                }
            }
            // The tracking lookup runs only for a payload that passed every check, so an unparsed
            // uid never reaches the service.
            if (this.Errors.Count == 0)
            {
                EvalActualTrackingRecordAndSetupCallback();
            }
        }


        public EmailStatusChangeRequest StatusChangeRequest { get; private set; }
        public bool HasBeenSentToNotificationListener { get; set; }

        /// <summary>
        /// Sendgrid Timestamp works with UnixTimeStamps
        /// This method convert the UnixTimeStamp in LocalDateTime
        /// </summary>
        /// <param name="timestampObject"></param>
        private void EvalProviderProcessedTime(object timestampObject)
        {
            // A missing timestamp is not an error; the current local time is used instead.
            if (timestampObject == null)
            {
                this.StatusChangeRequest.ProviderProcessedTime = DateTime.Now;
                return;
            }
            else
            {
                Int64 ts;
                // The value must be whole seconds; text such as 1.5 fails TryParse and adds an
                // error.
                if (Int64.TryParse(timestampObject.ToString(), out ts) == false)
                {
                    this.Errors.Add("TimeStampObject is not in a valid format");
                    return;
                }
                // Example: ts 60 gives one minute past the Unix epoch in UTC, which LocalDateTime
                // then shifts into the server's time zone.
                var convertedDateTime = DateTimeOffset.FromUnixTimeSeconds(ts).LocalDateTime;
                this.StatusChangeRequest.ProviderProcessedTime = convertedDateTime;
                return;
            }
        }

        private void EvalReason(object reasonObject)
        {
            // An absent reason becomes an empty string without error, while a present but empty
            // value adds an error.
            if (reasonObject == null)
            {
                this.StatusChangeRequest.Reason = string.Empty;
                return;
            }
            if (string.IsNullOrEmpty(reasonObject.ToString()))
            {
                this.Errors.Add("ReasonObject is not in a valid format");
                return;
            }
            this.StatusChangeRequest.Reason = reasonObject.ToString();
        }

        private void EvalEmailTrackingUid(object prmEmailTrackingUidObject)
        {
            if (prmEmailTrackingUidObject == null)
            {
                this.Errors.Add("PrmEmailTrackingUid is not in a valid format");
                return;
            }
            if (string.IsNullOrEmpty(prmEmailTrackingUidObject.ToString()))
            {
                this.Errors.Add("PrmEmailTrackingUid is not in a valid format");
                return;
            }
            Guid uid;
            // Guid.TryParse accepts the 32-hex-digit form without hyphens as well as the
            // hyphenated form, so both layouts parse; the uid is stored only on success.
            if (Guid.TryParse(prmEmailTrackingUidObject.ToString(), out uid) == false)
            {
                this.Errors.Add($"PrmEmailTrackingUid: {prmEmailTrackingUidObject.ToString()} is not in a valid format (cannot cast to Guid)");
                return;
            }
            this.StatusChangeRequest.EmailTrackingUid = uid;
        }

        private void EvalEmailAddress(object emailObject)
        {
            if (emailObject == null)
            {
                this.Errors.Add("Email is not in a valid format");
                return;
            }
            if (string.IsNullOrEmpty(emailObject.ToString()))
            {
                this.Errors.Add("Email is not in a valid format");
                return;
            }
            // The address is stored even when validation fails; the added error still makes
            // IsValid false.
            var emailValidator = new EmailAddressValidator();
            var isValid = emailValidator.IsValid(emailObject.ToString());
            if (!isValid)
            {
                this.Errors.Add("Email does not validate");
            }
            this.StatusChangeRequest.EmailAddress = emailObject.ToString();
        }

        private void EvalStatus(object statusObject)
        {
            if (statusObject == null)
            {
                this.Errors.Add("Status is not in a valid format");
                return;
            }
            if (string.IsNullOrEmpty(statusObject.ToString()))
            {
                this.Errors.Add("Status is not in a valid format");
                return;
            }
            // Matching ignores case, so bounced and BOUNCED give the same member; a numeric string
            // also parses to that number, and any unknown name falls back to Undenfined, which is
            // rejected below.
            EmailStatusEnum status =
                     Enum.TryParse(statusObject.ToString(), true, out EmailStatusEnum result)
                     ? result
                     : EmailStatusEnum.Undenfined;
            if (status == EmailStatusEnum.Undenfined)
            {
                this.Errors.Add("Status is undenfined");
                return;
            }
            this.StatusChangeRequest.Status = status;
        }

        private void EvalStatusExtension(object statusExtensionObject)
        {
            if (statusExtensionObject == null)
            {
                this.Errors.Add("Status Extension is not in a valid format");
                return;
            }
            if (string.IsNullOrEmpty(statusExtensionObject.ToString()))
            {
                this.Errors.Add("Status Extension is not in a valid format");
                return;
            }
            int className;
            // int.TryParse allows surrounding whitespace and leading zeros, and the value is
            // turned back into text for the lookup, so 007 is looked up as 7.
            if(int.TryParse(statusExtensionObject.ToString(), out className) == false)
            {
                this.Errors.Add("Status Extension cannot be converted to int");
                return;
            }

            var response = _emailUnsubscribeGroupRepository.ReadByReferenceId(className.ToString());
            // An unknown group id is not an error; NotificationSendGroup is simply left as it was.
            if(response == null)
            {
                return;
            }
            this.StatusChangeRequest.NotificationSendGroup = response.NotificationSendGroup;
        }


        private void EvalActualTrackingRecordAndSetupCallback()
        {
            // Runs last because it needs the uid stored by EvalEmailTrackingUid; a null result
            // adds an error and makes the payload invalid.
            this.StatusChangeRequest.CallbackDefinition = this._emailTrackingService.GetListenerNotification(this.StatusChangeRequest.EmailTrackingUid);
            if(this.StatusChangeRequest.CallbackDefinition == null)
            {
                this.Errors.Add("Email Tracking Record Not Found");
            }
        }
    }
}
