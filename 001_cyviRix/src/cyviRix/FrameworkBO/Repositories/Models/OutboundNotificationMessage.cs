/*
 * A serializable outbound notification envelope. It holds a creation time, routing identifiers,
 * one payload, a payload-type tag and an optional trace log. The AddPayload overloads set the
 * payload and the tag together, so the two stay consistent. AddTraceData appends timestamped
 * entries to the trace log.
 */
using System;
using System.Collections.Generic;
using cyviRix.FrameworkBO.Services.Notifications.Models;

namespace cyviRix.FrameworkBO.Repositories.Models
{
    [Serializable]
    public class OutboundNotificationMessage
    {
        public OutboundNotificationMessage()
        {
            // Uses DateTime.Now, so the time is local to the machine that builds the message.
            CreationTime = DateTime.Now;
            Payload = new PayloadData();
            // Stays null until one of the AddPayload overloads sets it to "email" or "sms".
            PayloadType = null;
            Identifier = new IdentifierData();
        }

        public DateTime CreationTime { get; set; }

        public IdentifierData Identifier { get; set; }

        public PayloadData Payload { get; set; }

        public string PayloadType { get; set; }

        /// <summary>
        /// Not set by the constructor, so Traces is null until the first AddTraceData call.
        /// </summary>
        public List<TraceData> Traces { get; set; }

        public void AddPayload(EmailNotification emailNotification)
        {
            // Replaces the whole payload rather than filling one slot. Calling the email overload
            // and then the SMS overload leaves only the SMS notification, with PayloadType set to
            // "sms".
            var payload = new PayloadData { EmailNotification = emailNotification };
            Payload = payload;
            PayloadType = "email";
        }

        public void AddPayload(SmsMessageNotification smsMessageNotification)
        {
            var payload = new PayloadData { SmsMessageNotification = smsMessageNotification };
            Payload = payload;
            PayloadType = "sms";
        }

        public void AddTraceData(string identifier, string details)
        {
            var trace = new TraceData
            {
                Identifier = identifier,
                TimeStamp = DateTime.Now,
                Details = details,
            };

            // Creates the list lazily on the first trace. This also covers instances whose Traces
            // was left null or reset to null.
            if (Traces == null)
            {
                Traces = new List<TraceData>();
            }

            Traces.Add(trace);
        }

        [Serializable]
        public class IdentifierData
        {
            public Guid IntegrationPartnerUid { get; set; }

            public Guid TransmissionConfigurationUid { get; set; }

            public Guid TransmissionOutboundUid { get; set; }

            public string TransmissionType { get; set; }
        }

        [Serializable]
        public class PayloadData
        {
            public EmailNotification EmailNotification { get; set; }

            public SmsMessageNotification SmsMessageNotification { get; set; }
        }

        [Serializable]
        public class TraceData
        {
            public string Details { get; set; }

            public string Identifier { get; set; }

            public DateTime TimeStamp { get; set; }
        }
    }
}
