/*
 * Shape of a completion reply: ids, client, result text, finish reason, token counts and
 * processing time. TokenUtilization is not initialised, so it is null until assigned.
 */
namespace FrameworkBO.Server.AiDocumentLinking.Models.PFS
{
    public class CompletionResponseDto
    {
        public long CompletionId { get; set; }
        public string ExternalId { get; set; }
        public string CompletionExternalId { get; set; }
        public string ClientId { get; set; }
        public string Result { get; set; }
        public string FinishReason { get; set; }
        public TokenUtilization TokenUtilization { get; set; }
        public decimal ProcessingTime { get; set; }
    }

    public class TokenUtilization
    {
        /// <summary>
        /// Three independent integers; nothing here checks that the total equals prompt plus
        /// completion.
        /// </summary>
        public int TotalTokens { get; set; }
        public int PromptTokens { get; set; }
        public int CompletionTokens { get; set; }
    }
}
