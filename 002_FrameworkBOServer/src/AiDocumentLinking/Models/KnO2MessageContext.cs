/*
 * Tracks one message through linking: its id and subject, its recipient and status flags, the
 * resolved patient, the routing recipients and any error. Token counts are read through the
 * attached document context's completion response.
 */
namespace FrameworkBO.Server.AiDocumentLinking.Models
{
    public class KnO2MessageContext
    {
        public string? Kno2MessageId { get; set; }
        public bool ValidRecipient { get; set; }
        public bool StatusUpdated { get; set; }
        /// <summary>
        /// The setter is private, so change this only through SetError. HasError is true for any
        /// value other than None.
        /// </summary>
        public Kno2MessageErrorEnum Error { get; private set; }
        public bool HasError => Error != Kno2MessageErrorEnum.None;
        public AidlSendResponseResultType StatusResultType { get; set; }
        public string? Subject { get; set; }
        public AidlDocumentContext? DocumentContext { get; set; } = new();

        /// <summary>
        /// False when DocumentContext is null, which the public setter allows despite the default
        /// instance.
        /// </summary>
        public bool ConfidenceLevelTooLow => DocumentContext != null && DocumentContext.ConfidenceLevelTooLow;
        public Kno2PatientMetaData PatientMetaData { get; set; } = new();
        public IList<cyviRix.FrameworkBO.Messages.RouteByIdentifier> Recipients { get; set; } = new List<cyviRix.FrameworkBO.Messages.RouteByIdentifier>();

        /// <summary>
        /// Each token count falls back to 0 when any link in the chain is null.
        /// </summary>
        public int CompletionTokens => DocumentContext?.CompletionResponse?.TokenUtilization?.CompletionTokens ?? 0;
        public int PromptTokens => DocumentContext?.CompletionResponse?.TokenUtilization?.PromptTokens ?? 0;
        public int TotalTokens => DocumentContext?.CompletionResponse?.TokenUtilization?.TotalTokens ?? 0;
        public void SetError(Kno2MessageErrorEnum error)
        {
            Error = error;
        }
    }
}
