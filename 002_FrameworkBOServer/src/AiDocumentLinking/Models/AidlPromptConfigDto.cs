/*
 * Holds the model call settings and the prompt text pieces for the document service.
 */
namespace FrameworkBO.Server.AiDocumentLinking.Models
{
    public class AidlPromptConfigDto
    {
        public string? ExternalId { get; set; }
        public string? Deployment { get; set; }
        public double? Temperature { get; set; }
        public double? TopP { get; set; }

        /// <summary>
        /// Always false and has no setter, so the document is never sent page by page.
        /// </summary>
        public bool SendDocumentAsIndividualPages => false;
        
        /// <summary>
        /// AidlConfig.BuildSystemPrompt sets this from the intro, categories, details and results
        /// texts, joined by single spaces.
        /// </summary>
        public string? SystemPrompt { get; set; }
        public string? IntroText { get; set; }
        public string? DetailsText { get; set; }
        public string? ResultsText { get; set; }
        public string? Categories { get; set; }
    }
}
