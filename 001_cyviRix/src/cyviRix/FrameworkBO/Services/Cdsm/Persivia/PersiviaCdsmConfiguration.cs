/*
 * Builds Persivia AUC CDSM endpoint settings from the integration partner record found under a
 * fixed system Guid, together with two product parameters. GetBaseAddress picks the test or
 * production URL parameter according to the partner's TestMode, and each endpoint builder appends
 * a relative path to it. GetCredentials and IsProviderLicensed parse the partner's
 * AdditionalOutboundXML. A missing partner or URL throws, while missing or incomplete XML gives
 * null or false. Nothing is cached, so every call reloads the partner, and IsCdsmEnabled is the
 * only check that answers false instead of throwing when the partner is absent.
 */
using System;
using System.Xml.Linq;
using cyviRix.Prm.BusinessObject;

namespace cyviRix.FrameworkBO.Services.Cdsm.Persivia
{
    public class PersiviaCdsmConfiguration : IPersiviaCdsmConfiguration
    {
        /// <summary>
        /// These are the product parameter names under which the base URLs are stored.
        /// </summary>
        private string _persiviaTestUrlParameterName = "Persivia AUC CDSM URL - Test";
        private string _persiviaProductionUrlParameterName = "Persivia AUC CDSM URL - Production";

        /// <summary>
        /// Credentials are read as attributes of the XML root element, for example userName="abc"
        /// password="xyz", which gives "abc:xyz".
        /// </summary>
        private string _usernameAttributeName = "userName";
        private string _passwordAttributeName = "password";

        /// <summary>
        /// Licensed providers are read from a providers element under the root; each child,
        /// whatever its name, needs a name element and a uid element holding a Guid.
        /// </summary>
        private string _providersNodeName = "providers";
        private string _providerNameNodeName = "name";
        private string _providerUidNodeName = "uid";

        private string GetGetUrlGetLabs(Neo.Core.ObjectContext objectContext)
        {
            // The path is appended without a separator, so the stored base URL must end in "/"; a
            // base ending ".../cdsm/" gives ".../cdsm/rest/getLabs".
            return GetBaseAddress(objectContext) + @"rest/getLabs";
        }

        private string GetGetUrlGetReports(Neo.Core.ObjectContext objectContext)
        {
            return GetBaseAddress(objectContext) + @"rest/getReports";
        }

        private string GetPostUrlAuc(Neo.Core.ObjectContext objectContext)
        {
            return GetBaseAddress(objectContext) + @"rest/auc";
        }

        private string GetGetUrlAuc(Neo.Core.ObjectContext objectContext)
        {
            // The browser-facing path is ui/auc, while AucRequestConfiguration uses the rest/auc
            // path for requests.
            return GetBaseAddress(objectContext) + @"ui/auc";
        }

        public string GetBaseAddress(Neo.Core.ObjectContext objectContext)
        {
            var integrationPartner = GetIntegrationPartner(objectContext);

            if (integrationPartner.TestMode)
            {
                return GetTestUrl(objectContext);
            }
            else
            {
                return GetProductionUrl(objectContext);
            }
        }

        public string GetCredentials(Neo.Core.ObjectContext objectContext)
        {
            var integrationPartner = GetIntegrationPartner(objectContext);

            if (string.IsNullOrEmpty(integrationPartner.AdditionalOutboundXML))
            {
                return null;
            }

            // XElement.Parse throws on malformed XML, and the exception reaches the caller.
            var optionsElem = XElement.Parse(integrationPartner.AdditionalOutboundXML);
            var usernameString = GetXAttribute(optionsElem, _usernameAttributeName);
            var passwordString = GetXAttribute(optionsElem, _passwordAttributeName);

            // Both values are required; if either is missing or empty, no credential string is
            // returned.
            if (string.IsNullOrEmpty(usernameString) || string.IsNullOrEmpty(passwordString))
            {
                return null;
            }

            return usernameString + ":" + passwordString;
        }

        public bool IsProviderLicensed(Neo.Core.ObjectContext objectContext, Guid providerUid)
        {
            // An empty Guid is never licensed, and the partner is not loaded for it.
            if (providerUid == Guid.Empty)
            {
                return false;
            }

            var integrationPartner = GetIntegrationPartner(objectContext);

            if(string.IsNullOrEmpty(integrationPartner.AdditionalOutboundXML))
            {
                return false;
            }

            var optionsElem = XElement.Parse(integrationPartner.AdditionalOutboundXML);

            // Only a direct child named exactly "providers" is read, since element names match
            // case-sensitively.
            var providersElem = optionsElem.Element(_providersNodeName);

            if (providersElem == null)
            {
                return false;
            }

            foreach (var providerElem in providersElem.Elements())
            {
                // An entry needs a non-empty name to count, even though only its uid is compared.
                if (string.IsNullOrEmpty(providerElem.Element(_providerNameNodeName)?.Value))
                {
                    // not a valid provider element definition
                    continue;
                }

                if (string.IsNullOrEmpty(providerElem.Element(_providerUidNodeName)?.Value))
                {
                    // not a valid provider element definition
                    continue;
                }

                // Text that is not a valid Guid makes the constructor throw a FormatException,
                // which stops the loop and reaches the caller instead of skipping the entry.
                var licensedProviderGuid = new Guid(providerElem.Element(_providerUidNodeName).Value);

                // The first matching entry returns true, so duplicate entries do not matter.
                if (providerUid == licensedProviderGuid)
                {
                    return true;
                }
            }

            return false;
        }

        private string GetTestUrl(Neo.Core.ObjectContext objectContext)
        {
            var url = Prm.BusinessObject.ListProductParameter.GetParameterValue<string>(objectContext, _persiviaTestUrlParameterName);

            if (string.IsNullOrEmpty(url))
            {
                // A missing or empty parameter makes every endpoint builder throw when test mode
                // is on.
                throw new Exception("Missing Persivia Test URL");
            }

            return url;
        }

        private string GetProductionUrl(Neo.Core.ObjectContext objectContext)
        {
            var url = Prm.BusinessObject.ListProductParameter.GetParameterValue<string>(objectContext, _persiviaProductionUrlParameterName);

            if (string.IsNullOrEmpty(url))
            {
                throw new Exception("Missing Persivia Production URL");
            }
            return url;
        }

        private ListIntegrationPartner GetIntegrationPartner(Neo.Core.ObjectContext objectContext)
        {
            // Every public method except IsCdsmEnabled loads the partner through this method and
            // therefore fails if the record is absent.
            var integrationPartner = objectContext.GetObjectFromTable<ListIntegrationPartner>(SystemGuid.ListIntegrationPartnerPersiviaAucCdsmUid);

            if (integrationPartner == null)
            {
                throw new Exception("Persivia AUC CDSM Integration Partner not found");
            }

            return integrationPartner;
        }

        private string GetXAttribute(XElement node, string attribName)
        {
            var optionElement = node?.Attribute(attribName);
            return optionElement?.Value;
        }

        public bool IsCdsmEnabled(Neo.Core.ObjectContext objectContext)
        {
            // Unlike GetIntegrationPartner, this returns false instead of throwing, and an
            // inactive partner also counts as disabled.
            var integrationPartner = objectContext.GetObjectFromTable<ListIntegrationPartner>(SystemGuid.ListIntegrationPartnerPersiviaAucCdsmUid);

            if(integrationPartner == null || integrationPartner.Inactive)
            {
                return false;
            }

            return true;
        }

        public EndpointConfig LabCodeRequestConfiguration(Neo.Core.ObjectContext objectContext)
        {
            // Credentials are computed before Url, and each one loads the partner again;
            // Credentials can be null, while a missing URL throws.
            return new EndpointConfig()
            {
                Credentials = GetCredentials(objectContext),
                Url = GetGetUrlGetLabs(objectContext),
            };
        }

        public EndpointConfig GetReportsRequestConfiguration(Neo.Core.ObjectContext objectContext)
        {
            return new EndpointConfig()
            {
                Credentials = GetCredentials(objectContext),
                Url = GetGetUrlGetReports(objectContext),
            };
        }

        public EndpointConfig AucRequestConfiguration(Neo.Core.ObjectContext objectContext)
        {
            return new EndpointConfig()
            {
                Credentials = GetCredentials(objectContext),
                Url = GetPostUrlAuc(objectContext),
            };
        }

        public EndpointConfig AucConfiguration(Neo.Core.ObjectContext objectContext)
        {
            return new EndpointConfig()
            {
                Credentials = GetCredentials(objectContext),
                Url = GetGetUrlAuc(objectContext),
            };
        }
    }
}
