/*
 * Builds the AI document-linking settings from cached product parameters, and each read passes a
 * fallback default. Load first fills the plain values, then loads the attachment-type mapping
 * table into the config. It then derives the prompt settings, whose category list comes from that
 * mapping, and finally joins the prompt pieces into one system prompt. The order matters: the
 * categories need the loaded mappings and MaxCategoryDescriptionLength, and BuildSystemPrompt
 * needs PromptConfig to be set. Missing categories or missing prompt text make Load throw, so no
 * config is returned.
 */
namespace FrameworkBO.Server.AiDocumentLinking.Services
{
    using System.Text;
    using FrameworkBO.Server.AiDocumentLinking.Interfaces;
    using FrameworkBO.Server.AiDocumentLinking.Models;
    using FrameworkBO.Server.Caching;
    using FrameworkBO.Server.Interfaces.Caching;
    using cyviRix.Prm.BusinessObject;
    using Neo.Core;

    public class AidlConfig : IAidlConfig
    {
        private const int OneKilobyte = 1024;
        /// <summary>
        /// Equals 1024 × 1024. The default document size limit is 50 of these, which is 52,428,800
        /// bytes.
        /// </summary>
        private const int OneMegabyte = 1048576;
        private readonly IProductParameterCache _productParameterCache;

        public AidlConfig(IProductParameterCache productParameterCache)
        {
            _productParameterCache = productParameterCache;
        }

        public AidlConfigDto Load(ObjectContext objectContext)
        {
            // The second argument of each GetX call is the fallback passed to the parameter cache.
            // For example, with no minimum confidence parameter set, the fallback is 70.
            AidlConfigDto configDto = new()
            {
                DocumentServiceUrl = GetString("AI.DocumentLinking.Url", string.Empty),
                BaseUrl = GetString("AIServicesApi.BaseUrl", string.Empty),
                MinimumConfidenceLevel = GetInt("AI.DocumentLinking.MinimumConfidenceLevel", 70),
                ClientId = GetString("AI.DocumentLinking.RateLimiter.ClientId", "AIDL"),
                RequestsPerInterval = GetInt("AI.DocumentLinking.RateLimiter.RequestsPerInterval", 20),
                InternalInSeconds = GetInt("AI.DocumentLinking.RateLimiter.InternalInSeconds", 60),
                TooManyRequestDelayInSeconds = GetInt("AI.DocumentLinking.RateLimiter.TooManyRequestDelayInSeconds", 0),
                DisableAiDocumentLinking = GetBool("AI.DocumentLinking.DisableAiDocumentLinking"),
                DocumentServiceCancellationTimeoutInSeconds = GetInt("AI.DocumentLinking.DocumentService.CancellationTimeoutInSeconds", 300),
                MaxDocumentSizeInBytes = GetInt("AI.DocumentLinking.DocumentService.MaxDocumentSizeInBytes", OneMegabyte * 50),
                MaxPagesPerDocument = GetInt("AI.DocumentLinking.DocumentService.MaxPagesPerDocument", 7),
                MaxCategoryDescriptionLength = GetInt("AI.DocumentLinking.DocumentService.MaxCategoryDescriptionLength", 200),
                LinkOrders = GetBool("AI.DocumentLinking.DocumentService.LinkOrders", true)
            };
            
            // Must run before GetPromptConfig, because the category text is built from these
            // mappings.
            configDto.AttachmentMapping.LoadMappings(objectContext, SystemGuid.MapSource_AiDocumentLinking_AttachmentTypes);
            
            // PromptConfig has to be assigned before BuildSystemPrompt, which validates it and
            // fills in SystemPrompt.
            configDto.PromptConfig = GetPromptConfig(configDto);
            BuildSystemPrompt(configDto);
            
            return configDto;
        }

        /// <summary>
        /// Deployment, Temperature and TopP have explicit defaults. The three prompt texts fall
        /// back to null, so an unset one is caught later by BuildSystemPrompt. Building the
        /// categories can throw here.
        /// </summary>
        private AidlPromptConfigDto GetPromptConfig(AidlConfigDto configDto) => new()
        {
            Deployment = GetString("AI.DocumentLinking.DocumentService.Prompt.Deployment", "gpt-4o-mini"),
            Temperature = GetDouble("AI.DocumentLinking.DocumentService.Prompt.Temperature", 0.8),
            TopP = GetDouble("AI.DocumentLinking.DocumentService.Prompt.TopP", 0.3),
            IntroText = GetString("AI.DocumentLinking.DocumentService.Prompt.IntroText"),
            DetailsText = GetString("AI.DocumentLinking.DocumentService.Prompt.DetailsText"),
            ResultsText = GetString("AI.DocumentLinking.DocumentService.Prompt.ResultsText"),
            Categories = GetCategoriesAsText(configDto),
        };

        /// <summary>
        /// Collects every missing piece before throwing, so one exception names all of them. For
        /// example, a missing intro and missing results text give "...not configured, Prompt Intro
        /// Text is missing. Prompt Results Text is missing." with the trailing space trimmed.
        /// </summary>
        private void BuildSystemPrompt(AidlConfigDto configDto)
        {
            StringBuilder stringBuilder = new();
            if (string.IsNullOrWhiteSpace(configDto.PromptConfig.IntroText))
            {
                stringBuilder.Append("Prompt Intro Text is missing. ");
            }
            
            // Categories cannot be null after GetCategoriesAsText, but an empty or whitespace
            // string is still caught here.
            if (string.IsNullOrWhiteSpace(configDto.PromptConfig.Categories))
            {
                stringBuilder.Append("Mapping Type Categories are missing. ");
            }
            
            if (string.IsNullOrWhiteSpace(configDto.PromptConfig.DetailsText))
            {
                stringBuilder.Append("Prompt Detail Text is missing. ");
            }
            
            if (string.IsNullOrWhiteSpace(configDto.PromptConfig.ResultsText))
            {
                stringBuilder.Append("Prompt Results Text is missing. ");
            }

            if (stringBuilder.Length > 0)
            {
                throw new ArgumentException("AI Document Service System Prompt not configured, " + stringBuilder.ToString().TrimEnd());
            }
            
            // Joins the four parts in a fixed order (intro, categories, details, results), with
            // one space between each.
            StringBuilder sb = new();
            sb.Append(configDto.PromptConfig.IntroText);
            sb.Append(" ");
            sb.Append(configDto.PromptConfig.Categories);
            sb.Append(" ");
            sb.Append(configDto.PromptConfig.DetailsText);
            sb.Append(" ");
            sb.Append(configDto.PromptConfig.ResultsText);
            configDto.PromptConfig.SystemPrompt = sb.ToString();
        }
        
        /// <summary>
        /// Builds the category text from the loaded mapping table, passing
        /// MaxCategoryDescriptionLength. A null result throws ArgumentNullException, which aborts
        /// Load.
        /// </summary>
        private string GetCategoriesAsText(AidlConfigDto configDto)
        {
            string? categories = AidlCategories.GetCategoriesFromMappingTable(configDto.AttachmentMapping, configDto.MaxCategoryDescriptionLength);
            return categories ?? throw new ArgumentNullException("Categories", "AI Document Linking Attachment mapping Types are undefined or invalid.");
        }

        /// <summary>
        /// These helpers only forward the key and fallback to the parameter cache. Their own
        /// defaults are null, 0, false and 0.
        /// </summary>
        private string GetString(string key, string? defaultValue = null) => _productParameterCache.GetStringValue(key, defaultValue);

        private int GetInt(string key, int defaultValue = 0) => _productParameterCache.GetIntValue(key, defaultValue);

        private bool GetBool(string key, bool defaultValue = false) => _productParameterCache.GetBoolValue(key, defaultValue);

        private double GetDouble(string key, double defaultValue = 0) => _productParameterCache.GetDoubleValue(key, defaultValue);
    }
}
