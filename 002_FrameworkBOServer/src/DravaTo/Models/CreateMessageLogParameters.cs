/*
 * Two plain data holders. One carries the values recorded for a single message log entry of a web
 * API exchange; the other sets how much raw request and response text goes into such a log.
 */
using System;

namespace FrameworkBO.Server.InteliChart.Models
{
    public class CreateMessageLogParameters
    {
        public Guid? MessageObjectId { get; set; }
        public bool SuccessfullyTransmitted { get; set; }
        public string RawSend { get; set; }
        public string RawReturn{ get; set; }
        public string MessageName { get; set; }
        public string MessageCategory { get; set; }
        public string WebApiDirectory { get; set; }
        public string DiagnosticMessage { get; set; }
        public int HttpStatusCode { get; set; }
        public DateTime SentDateTime { get; set; }
        public DateTime RepliedDateTime { get; set; }
        public int CallsLeftPerMinute { get; set; }
    }

    public class MessageLogPayloadConfigDto
    {
        public bool IncludeRawSend { get; set; } = true;
        public bool IncludeRawReturn { get; set; } = true;
        /// <summary>
        /// Defaults are 2000 characters for raw send, 4000 for raw return and 300 for each trailing
        /// length. Raw text of both kinds is included unless turned off.
        /// </summary>
        public int RawSendMaxLength { get; set; } = 2000;
        public int RawReturnMaxLength { get; set; } = 4000;
        public int RawSendTrailingMaxLength { get; set; } = 300;
        public int RawReturnTrailingMaxLength { get; set; } = 300;
    }
}
