/*
 * Counts the total, prompt and completion tokens used by model calls.
 */
namespace FrameworkBO.Server.AiDocumentLinking.Models
{
    public class AidlTokenStats
    {
        public int TotalTokens { get; set; }
        public int PromptTokens { get; set; }
        public int CompletionTokens { get; set; }
    }
}
