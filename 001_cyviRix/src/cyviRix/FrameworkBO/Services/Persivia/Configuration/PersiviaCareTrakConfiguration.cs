/*
 * Reads the Persivia CareTrak integration partner record and parses its AdditionalOutboundXML to
 * supply credentials, an auth URL, an iframe URL and a provider license check. Every public method
 * loads the partner again through GetIntegrationPartner, which throws when the record is missing,
 * and then parses the XML again. Empty XML gives null or false instead of throwing. URLs join the
 * test or production base URL attribute, chosen by TestMode, with an endpoint attribute.
 * CareTrakRequestConfiguration joins the credentials and the auth URL into one object.
 */
using System;
using System.Xml.Linq;
using cyviRix.Prm.BusinessObject;
using Neo.Core;

namespace cyviRix.FrameworkBO.Services.Persivia.Configuration
{
	/// <summary>
	/// Holds the credential string and auth URL that CareTrakRequestConfiguration returns together;
	/// either may be null when configuration is absent.
	/// </summary>
	public class CareTrakEndpointConfig
	{
		public string Credentials { get; set; }
		public string Url { get; set; }
	}

	public class PersiviaCareTrakConfiguraiton : IPersiviaCareTrakConfiguration
	{
		/// <summary>
		/// Names of attributes read from the root element of AdditionalOutboundXML; the base URL
		/// attributes are joined with the endpoint attributes.
		/// </summary>
		private string _persiviaTestUrlXMLParameterName = "TestBaseUrl";
		private string _persiviaProdUrlXMLParameterName = "ProdBaseUrl";
		private string _persiviaUrlXMLAuth = "AuthEndPoint";
		private string _persiviaUrlXMLiFrame = "iframeEndPoint";
		private string _usernameAttributeName = "userName";
		private string _passwordAttributeName = "password";
		/// <summary>
		/// Element names for the provider list: a providers child whose entries each hold name and
		/// uid children.
		/// </summary>
		private string _providersNodeName = "providers";
		private string _providerNameNodeName = "name";
		private string _providerUidNodeName = "uid";
		
		/// <summary>
		/// Returns "userName:password" built from the root attributes, so userName="a" and
		/// password="b" give "a:b". Returns null when the XML is empty or either attribute is
		/// missing or empty. Malformed XML makes XElement.Parse throw.
		/// </summary>
		public string GetCredentials(ObjectContext objectContext)
        {
            var integrationPartner = GetIntegrationPartner(objectContext);

            if (string.IsNullOrEmpty(integrationPartner.AdditionalOutboundXML))
                return null;

            var rootXml = XElement.Parse(integrationPartner.AdditionalOutboundXML);

            var userName = GetXAttribute(rootXml,  _usernameAttributeName);
            var password = GetXAttribute(rootXml, _passwordAttributeName);
            
            if (string.IsNullOrEmpty(userName) || string.IsNullOrEmpty(password))
                return null;

            return userName + ':' + password;
        }
        
        /// <summary>
        /// An empty GUID returns false before any lookup. An entry counts only when both its name
        /// and uid children are non-empty. The uid text goes through the Guid constructor, so a
        /// non-GUID value throws instead of being skipped.
        /// </summary>
        public bool IsProviderLicensed(ObjectContext objectContext, Guid providerUid)
        {
            
	        if (providerUid == Guid.Empty)
	        {
		        return false;
	        }
	        
            var integrationPartner = GetIntegrationPartner(objectContext);

            if (string.IsNullOrEmpty(integrationPartner.AdditionalOutboundXML))
                return false;

            var rootXml = XElement.Parse(integrationPartner.AdditionalOutboundXML);
            var providersNode = rootXml.Element(_providersNodeName);

            if (providersNode is null)
            {
	            return false;
            }
            
            foreach (var p in providersNode.Elements())
            {
	            if (string.IsNullOrEmpty(p.Element(_providerNameNodeName)?.Value))
	            {
		            continue;
	            }

	            if (string.IsNullOrEmpty(p.Element(_providerUidNodeName)?.Value))
	            {
		            continue;
	            }

	            var uidAsGuid = new Guid(p.Element(_providerUidNodeName).Value);

                
	            if (providerUid == uidAsGuid)
	            {
		            return true;
	            }
	            
            }
            
            return false;

        }

		/// <summary>
		/// Each of the two calls loads the partner and parses the XML on its own.
		/// </summary>
		public CareTrakEndpointConfig CareTrakRequestConfiguration(ObjectContext objectContext)
		{
			var result = new CareTrakEndpointConfig
			{
				Credentials = GetCredentials(objectContext),
				Url = ProcessAuthUrlXml(objectContext)
			};

			return result;
		}

		/// <summary>
		/// String concatenation treats a missing attribute as empty. A missing iframe endpoint
		/// gives just the base URL, and two missing attributes give "" rather than null.
		/// </summary>
		public string GetIframConfiguation(ObjectContext objectContext)
		{
			var integrationPartner = GetIntegrationPartner(objectContext);

			if (string.IsNullOrEmpty(integrationPartner.AdditionalOutboundXML))
				return null;

			var rootXml = XElement.Parse(integrationPartner.AdditionalOutboundXML);

			string url;
			if (integrationPartner.TestMode)
				url = GetXAttribute(rootXml, _persiviaTestUrlXMLParameterName) + GetXAttribute(rootXml, _persiviaUrlXMLiFrame);
			else
				url = GetXAttribute(rootXml, _persiviaProdUrlXMLParameterName) + GetXAttribute(rootXml, _persiviaUrlXMLiFrame);
			return url;
		}
		
        #region Helper Methods

        /// <summary>
        /// Loads with the CacheDBRetrieveOnly rule and throws a plain Exception when nothing is
        /// found; every public method passes this exception on.
        /// </summary>
        private ListIntegrationPartner GetIntegrationPartner(ObjectContext objectContext)
        {
            var partner = objectContext.GetObjectFromTable<ListIntegrationPartner>(SystemGuid.ListIntegrationPartnerPersiviaCareTrakUid, ObjectContext.LoadRules.CacheDBRetrieveOnly);
            if (partner == null)
                throw new Exception("Persivia CareTrak Integration Partner not found");

            return partner;
        }

        /// <summary>
        /// The null-conditional chain returns null for a null node or a missing attribute instead
        /// of throwing.
        /// </summary>
        private string GetXAttribute(XElement node, string attribName)
        {
            return node?.Attribute(attribName)?.Value;
        }

        #endregion

        #region URLS

        /// <summary>
        /// Built the same way as the iframe URL, but with the auth endpoint attribute.
        /// </summary>
        private string ProcessAuthUrlXml(ObjectContext objectContext)
        {
            var integrationPartner = GetIntegrationPartner(objectContext);

            if (string.IsNullOrEmpty(integrationPartner.AdditionalOutboundXML))
                return null;

            var rootXml = XElement.Parse(integrationPartner.AdditionalOutboundXML);

            string url;
            if (integrationPartner.TestMode)
                url = GetXAttribute(rootXml, _persiviaTestUrlXMLParameterName) + GetXAttribute(rootXml, _persiviaUrlXMLAuth);
            else
                url = GetXAttribute(rootXml, _persiviaProdUrlXMLParameterName) + GetXAttribute(rootXml, _persiviaUrlXMLAuth);
            return url;
        }

        #endregion
	}
}
