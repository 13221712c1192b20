/*
 * Models the event webhook settings exchanged with SendGrid: EventContent is both the deserialized
 * content of EventResponse and the body of a PATCH request. JsonProperty attributes fix the
 * snake_case field names, so renaming a C# property does not change the JSON.
 */
namespace cyviRix.FrameworkBO.Services.Email.Providers.SendGrid.Models.Responses
{
    using Newtonsoft.Json;

    /// <summary>
    /// A typed response whose Content is parsed from the JSON body into EventContent by
    /// ProcessRawContent.
    /// </summary>
    public class EventResponse : SendGridNorsaviaResponse<EventContent>
    {

    }

    public class EventContent
    {
        /// <summary>
        /// A new instance therefore starts with every event flag off and an empty URL.
        /// </summary>
        public EventContent()
        {
            this.SetEnabled(string.Empty, false);
        }

        /// <summary>
        /// Sets the URL and writes the one flag into Enabled and all eleven event flags together;
        /// to enable only some events, set their properties afterwards.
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
