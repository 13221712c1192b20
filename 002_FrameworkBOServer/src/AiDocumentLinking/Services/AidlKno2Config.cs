/*
 * Builds the Kno2 document-linking configuration from two sources. Credentials come from a fixed
 * integration partner record, and rate-limiting and paging settings come from the product
 * parameter cache. Load returns null when the partner record is missing or inactive, or when its
 * credentials can't be loaded, so callers must treat null as "not configured". Product parameters
 * are read only after credentials succeed. The access-token and messaging limiters read separate
 * keys with identical defaults, so each can be tuned on its own.
 */
using FrameworkBO.Server.AiDocumentLinking.Interfaces;
using FrameworkBO.Server.AiDocumentLinking.Interfaces.Kno2;
using FrameworkBO.Server.AiDocumentLinking.Models;
using FrameworkBO.Server.AiDocumentLinking.Models.Kno2;
using FrameworkBO.Server.Caching;
using FrameworkBO.Server.Interfaces.Caching;
using cyviRix.FrameworkBO.ServerLogging.Interfaces;
using cyviRix.FrameworkBO.Util.HttpUtil;
using cyviRix.FrameworkBO.Util.IntegrationPartners;
using cyviRix.Prm.BusinessObject;
using Neo;
using Neo.Core;
using Neo.Core.Qualifiers;
using System.Net.Http;
using System.Net.Mime;
using static cyviRix.FrameworkBO.Util.IntegrationPartners.Kno2DocumentLinkingCredentialsConfig;

namespace FrameworkBO.Server.AiDocumentLinking.Services
{
    public class AidlKno2Config : IAidlKno2Config
    {
        /// <summary>
        /// Each getter below passes a key and a default value to this cache. The default is the
        /// value used when no parameter is configured for that key.
        /// </summary>
        private readonly IProductParameterCache _productParameterCache;
        private readonly IAiDocumentLinkingLogger _logger;

        public AidlKno2Config(IProductParameterCache productParameterCache, IAiDocumentLinkingLogger logger) 
        {
            _productParameterCache = productParameterCache;
            _logger = logger;
        }

        /// <summary>
        /// A null result means the job has nothing to run with. Product parameters are never loaded
        /// in that case.
        /// </summary>
        public AidlKno2ConfigDto Load(ObjectContext objectContext)
        {
            var credentials = GetCredentials(objectContext);
            if (credentials == null)
            {
                return null;
            }

            var productParameters = GetKno2ProductParameters();
            return new AidlKno2ConfigDto
            {
                Credentials = credentials, ProductParameters = productParameters
            };
        }

        /// <summary>
        /// Returns whichever credential set GetActiveCredentials picks from the parsed config, or
        /// null when the partner record is absent or inactive.
        /// </summary>
        private CredentialsDto GetCredentials(ObjectContext objectContext)
        {
            var lip = GetListIntegrationPartner(objectContext);
            if (lip == null || lip.Inactive)
            {
                //if integration partner is not defined or inactive, return without doing anything
                return null;
            }

            // On the failure branch the run is flagged as NotEnabled in the shared document stats
            // before an error is logged.
            if (!LoadKno2Credentials(lip, out Kno2DocumentLinkingCredentialsConfig credentials))
            {
                AidlDocumentStats.Stats.NotEnabled = true;
                _logger.Instance().ErrorFormat("Kno2DocumentLinkingJobRunner run aborted - Integration Partner Credentials undefined.");
                return null;
            }

            return credentials.GetActiveCredentials();
        }

        private bool LoadKno2Credentials(ListIntegrationPartner lip, out Kno2DocumentLinkingCredentialsConfig credentials)
        {
            // Credentials are parsed from the partner's AdditionalOutboundXML. The partner's
            // TestMode flag is copied onto the parsed config before GetActiveCredentials is called
            // on it in GetCredentials.
            credentials = Kno2DocumentLinkingCredentialsConfig.FromXml(lip.AdditionalOutboundXML);
            credentials.IsTestMode = lip.TestMode;
            return true;
        }

        private ListIntegrationPartner GetListIntegrationPartner(ObjectContext objectContext)
        {
            // The partner is read by a fixed system uid with LoadRules.None. A missing record
            // gives null, which GetCredentials checks.
            return objectContext.GetObjectFromTable<ListIntegrationPartner>(SystemGuid.ListIntegrationPartnerKno2DocumentLinkingUid, ObjectContext.LoadRules.None);
        }

        private AidlKno2ProductParametersDto GetKno2ProductParameters()
        {
            // RateLimitingParametersDto takes its arguments by position: requests per interval,
            // interval seconds, minimum and maximum too-many-requests delay, max message timeout,
            // then client id. Reordering them would silently mix settings. With all defaults, each
            // limiter allows 20 requests per 60 seconds, waits 60 to 90 seconds after a
            // too-many-requests response, and has a timeout of 240.
            var parameters = new AidlKno2ProductParametersDto
            {
                AccessTokenRateLimiting = new RateLimitingParametersDto(
                    GetAccessTokenRequestsPerInterval(),
                    GetAccessTokenInternalInSeconds(),
                    GetAccessTokenTooManyRequestMinDelayInSeconds(),
                    GetAccessTokenTooManyRequestMaxDelayInSeconds(),
                    GetAccessTokenMaxMessageTimeout(),
                    GetAccessTokenClientId()),
                MessageRateLimiting = new RateLimitingParametersDto(
                    GetMessagingRequestsPerInterval(),
                    GetMessagingInternalInSeconds(),
                    GetMessagingTooManyRequestMinDelayInSeconds(),
                    GetMessagingTooManyRequestMaxDelayInSeconds(),
                    GetMessagingMaxMessageTimeout(),
                    GetMessagingClientId()),
                GetMessagesParams = GetFaxGetMessagesParams()
            };
            return parameters;
        }

        private string GetMessagingClientId()
        {
            // The default client id differs from the access-token one ("Aidl-Kno2-AccessToken"),
            // so the two limiters carry distinct identifiers unless both are configured to the
            // same value.
            return _productParameterCache.GetStringValue("AI.DocumentLinking.Kno2.Messaging.RateLimiter.ClientId", "Aidl-Kno2-Messaging");
        }

        private int GetMessagingRequestsPerInterval()
        {
            return _productParameterCache.GetIntValue("AI.DocumentLinking.Kno2.Messaging.RateLimiter.RequestsPerInterval", 20);
        }

        private int GetMessagingInternalInSeconds()
        {
            return _productParameterCache.GetIntValue("AI.DocumentLinking.Kno2.Messaging.RateLimiter.InternalInSeconds", 60);
        }

        private int GetMessagingTooManyRequestMinDelayInSeconds()
        {
            // This minimum (default 60) and the maximum below (default 90) bound the delay range
            // after a too-many-requests response.
            return _productParameterCache.GetIntValue("AI.DocumentLinking.Kno2.Messaging.RateLimiter.TooManyRequestMinDelayInSeconds", 60);
        }

        private int GetMessagingTooManyRequestMaxDelayInSeconds()
        {
            return _productParameterCache.GetIntValue("AI.DocumentLinking.Kno2.Messaging.RateLimiter.TooManyRequestMaxDelayInSeconds", 90);
        }

        private int GetMessagingMaxMessageTimeout()
        {
            return _productParameterCache.GetIntValue("AI.DocumentLinking.Kno2.Messaging.RateLimiter.MaxMessageTimeout", 240);
        }

        private string GetAccessTokenClientId()
        {
            return _productParameterCache.GetStringValue("AI.DocumentLinking.Kno2.AccessToken.RateLimiter.ClientId", "Aidl-Kno2-AccessToken");
        }

        private int GetAccessTokenRequestsPerInterval()
        {
            return _productParameterCache.GetIntValue("AI.DocumentLinking.Kno2.AccessToken.RateLimiter.RequestsPerInterval", 20);
        }

        private int GetAccessTokenInternalInSeconds()
        {
            return _productParameterCache.GetIntValue("AI.DocumentLinking.Kno2.AccessToken.RateLimiter.InternalInSeconds", 60);
        }

        private int GetAccessTokenTooManyRequestMinDelayInSeconds()
        {
            return _productParameterCache.GetIntValue("AI.DocumentLinking.Kno2.AccessToken.RateLimiter.TooManyRequestMinDelayInSeconds", 60);
        }

        private int GetAccessTokenTooManyRequestMaxDelayInSeconds()
        {
            return _productParameterCache.GetIntValue("AI.DocumentLinking.Kno2.AccessToken.RateLimiter.TooManyRequestMaxDelayInSeconds", 90);
        }

        private int GetAccessTokenMaxMessageTimeout()
        {
            return _productParameterCache.GetIntValue("AI.DocumentLinking.Kno2.AccessToken.RateLimiter.MaxMessageTimeout", 240);
        }

        private GetMessagesProductParametersDto GetFaxGetMessagesParams()
        {
            // Only the page size (default 10) is configurable. The "Fax" and "Received" filter
            // values are fixed here.
            return new GetMessagesProductParametersDto(_productParameterCache.GetIntValue("AI.DocumentLinking.Kno2.GetMessages.PageSize", 10), "Fax", "Received");
        }
    }
}
