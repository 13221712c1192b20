/*
 * Models the event-notification settings returned by the SendGrid API. EventResponse wraps an
 * EventContent payload in the generic norsavia response. EventContent holds the webhook URL plus
 * one boolean per event kind, serialized with Newtonsoft.Json under snake_case keys. A new
 * EventContent starts with everything switched off, and SetEnabled is the one place that sets
 * every flag together.
 */
using cyviRix.FrameworkBO.Services.Email.Models;
using Newtonsoft.Json;
using cyviRix.FrameworkBO.Services.Email.Providers.SendGrid.Models.Responses;

namespace FrameworkBO.Server.Email.Providers.SendGrid.Models.Responses
{
    public class EventResponse : SendGridNorsaviaResponse<EventContent>
    {
        public EventResponse()
        { }
    }

    public class EventContent
    {
        /// <summary>
        /// Goes through SetEnabled so a new instance has an empty Url and every flag false; field
        /// defaults alone would leave Url null.
        /// </summary>
        public EventContent()
        {
            this.SetEnabled(string.Empty, false);
        }

        /// <summary>
        /// Writes the same value to Enabled and to each event flag, so this method cannot turn on
        /// only some events; set properties one by one for a mix. Example: SetEnabled(u, true) sets
        /// Url to u and every flag to true.
        /// </summary>
        public void SetEnabled(string url, bool enabled)
        {
            this.Url = url;
            this.Enabled = enabled;
            this.GroupResubscribe = enabled;
            this.Delivered = enabled;
            this.GroupUnsubscribe = enabled;
            this.SpamReport = enabled;
            this.Bounce = enabled;
            this.Deferred = enabled;
            this.Unsubscribe = enabled;
            this.Processed = enabled;
            this.Open = enabled;
            this.Click = enabled;
            this.Dropped = enabled;
        }
        /// <summary>
        /// Each JsonProperty name is the key used in the JSON, so renaming a C# property does not
        /// change the wire format.
        /// </summary>
        [JsonProperty(PropertyName = "enabled")]
        public bool Enabled { get; set; }
        [JsonProperty(PropertyName = "url")]
        public string Url { get; set; }
        [JsonProperty(PropertyName = "group_resubscribe")]
        public bool GroupResubscribe { get; set; }
        [JsonProperty(PropertyName = "delivered")]
        public bool Delivered { get; set; }
        [JsonProperty(PropertyName = "group_unsubscribe")]
        public bool GroupUnsubscribe { get; set; }
        [JsonProperty(PropertyName = "spam_report")]
        public bool SpamReport { get; set; }
        [JsonProperty(PropertyName = "bounce")]
        public bool Bounce { get; set; }
        [JsonProperty(PropertyName = "deferred")]
        public bool Deferred { get; set; }
        [JsonProperty(PropertyName = "unsubscribe")]
        public bool Unsubscribe { get; set; }
        [JsonProperty(PropertyName = "processed")]
        public bool Processed { get; set; }
        [JsonProperty(PropertyName = "open")]
        public bool Open { get; set; }
        [JsonProperty(PropertyName = "click")]
        public bool Click { get; set; }
        [JsonProperty(PropertyName = "dropped")]
        public bool Dropped { get; set; }
    }
}
