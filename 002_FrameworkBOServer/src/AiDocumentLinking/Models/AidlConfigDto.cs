/*
 * Settings for AI document linking: prompt settings, an attachment mapping repository and plain
 * values for URLs, limits, timeouts and switches. The nested objects are created on construction,
 * so they are never null on a new instance.
 */
using FrameworkBO.Server.AiDocumentLinking.Interfaces;
using FrameworkBO.Server.AiDocumentLinking.Services;

namespace FrameworkBO.Server.AiDocumentLinking.Models
{
    public class AidlConfigDto
    {
        public AidlPromptConfigDto PromptConfig { get; set; } = new AidlPromptConfigDto();
        /// <summary>
        /// Get-only: callers fill the repository it holds but cannot swap in another instance.
        /// </summary>
        public IMappingItemRepository AttachmentMapping { get; } = new MappingItemRepository();
        public string DocumentServiceUrl { get; set; }
        public string BaseUrl { get; set; }
        public int MinimumConfidenceLevel { get; set; }
        public string ClientId { get; set; }
        public int RequestsPerInterval { get; set; }
        public int InternalInSeconds { get; set; }
        public int TooManyRequestDelayInSeconds { get; set; }
        public bool DisableAiDocumentLinking { get; set; }
        public int DocumentServiceCancellationTimeoutInSeconds { get; set; }
        public int MaxDocumentSizeInBytes { get; set; }
        public int MaxPagesPerDocument { get; set; }
        public int MaxCategoryDescriptionLength { get; set; }
        public bool LinkOrders { get; set; }
    }
}
