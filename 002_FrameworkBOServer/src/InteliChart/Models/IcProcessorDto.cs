namespace FrameworkBO.Server.InteliChart.Models
{
    /// <summary>
    /// One queued outbound call: the serialized payload, the API directory it goes to, and its
    /// place in the send sequence.
    /// </summary>
    public class IcProcessorDto
    {
        public string SendablePayload { get; set; }
        /// <summary>
        /// Sets the order in which queued payloads are sent.
        /// </summary>
        public int ProcessingOrder { get; set; }
        public string WebApiDirectory { get; set; }
        /// <summary>
        /// The category of the underlying database object that should be used to record the call to the vendor API.
        /// </summary>
        public string MessageCategory { get; set; }
        /// <summary>
        /// The ClassType of the underlying database object that should be used to record the call to the vendor API.
        /// </summary>
        public string MessageName { get; set; }

        /// <summary>
        /// These flags pick the kind of call.
        /// </summary>
        public bool IsDeleteOperation { get; set; }
        public bool IsSubscribeOperation { get; set; }
        public bool IsUnsubscribeOperation { get; set; }
    }
}
