/*
 * Data carriers for a message log. The first class holds one logged exchange: request and reply
 * text, send and reply times, HTTP status and diagnostics. The second holds the filters for
 * querying such entries.
 */
using System;

namespace cyviRix.FrameworkBO.InteliChart
{
    public class IcMessageLogDto
    {
        public Guid IcMessageLogUid { get; set; }
        public bool SuccessfullyTransmitted { get; set; }
        public DateTime SentDateTime { get; set; }
        public string RawSend { get; set; }
        public string RawReturn { get; set; }
        public string MessageName { get; set; }
        public string CallsLeftPerMinute { get; set; }
        public string DiagnosticMessage { get; set; }
        public DateTime RepliedDateTime { get; set; }
        public int HttpStatusCode { get; set; }
        public string MessageCategory { get; set; }
    }

    public class IcMessageLogSelectionCriteria
    {
        public string[] MessageNames { get; set; }
        public DateTime? SentMinimumDateTime { get; set; }
        public DateTime? SentMaximumDateTime { get; set; }
        /// <summary>
        /// Callers that leave this unset get Both rather than the enum's first value.
        /// </summary>
        public TransmissionStatusEnum TransmissionStatus { get; set; } = TransmissionStatusEnum.Both;
        /// <summary>
        /// Starts at 200 whenever a caller does not set a limit.
        /// </summary>
        public int ResultSetLimit { get; set; } = 200;
        public string[] DiagnosticMessageKeyWords { get; set; }
        public int InTimeZoneAdj { get; set; }
        public bool Descending { get; set; }
    }
}
