/*
 * Running totals for one orchestrator pass: messages created and processed, token counts, and an
 * error tracker that starts as a fresh instance.
 */
using FrameworkBO.Server.AiDocumentLinking.Services;

namespace FrameworkBO.Server.AiDocumentLinking.Models.Kno2
{
    public class AidlKno2OrchestratorResult
    {
        public int TotalMessagesCreated { get; set; }
        public int TotalTokenUsed { get; set; }
        public int TotalCompletionTokens { get; set; }
        public int TotalPromptTokens { get; set; }
        public int TotalMessagesProcessed { get; set; }
        public Kno2MessageErrorTracker ErrorTracker { get; set; } = new Kno2MessageErrorTracker();
    }
}
