using System.Linq;
using System.Xml.Linq;
using cyviRix.Framework.Context;
using FrameworkBO.Util;
using cyviRix.Prm.BusinessObject;
using Neo.Core;

namespace cyviRix.FrameworkBO.Util.IntegrationPartners.JalvoTec
{
    /// <summary>
    /// The JalvoTec integration partner's details, from its ListIntegrationPartner row: the mode (its TestMode),
    /// and from its AdditionalOutboundXML the root URL per mode and the path of each endpoint:
    /// &lt;Settings&gt;&lt;RootUrl Mode="Production"&gt;..&lt;/RootUrl&gt;&lt;RootUrl Mode="Test"&gt;..&lt;/RootUrl&gt;
    /// &lt;Endpoint Type="FacilityPortal"&gt;..&lt;/Endpoint&gt;&lt;/Settings&gt;. It is licensed when the server
    /// database's licence counts the asset named by the partner's product code.
    /// </summary>
    public class JalvoTecIntegrationDetailsCfg
    {
        public enum EndpointType
        {
            FacilityPortal
        }

        public enum ModeType
        {
            Production,
            Test
        }

        private readonly ListIntegrationPartner _integrationPartner;
        private readonly XElement _settings;

        public JalvoTecIntegrationDetailsCfg(ObjectContext objectContext)
        {
            _integrationPartner = new ListIntegrationPartnerFactory(objectContext).FindObject(SystemGuid.ListIntegrationPartnerJalvoTecUid);
            string xml = _integrationPartner?.AdditionalOutboundXML;
            _settings = string.IsNullOrWhiteSpace(xml) ? new XElement("Settings") : XElement.Parse(xml);
        }

        /// <summary>
        /// False without an active partner row, without a product code, or when the licence has no count for
        /// that asset.
        /// </summary>
        public bool IsLicensed()
        {
            string productCode;
            if (_integrationPartner == null || _integrationPartner.Inactive || !_integrationPartner.TryGetProductCode(out productCode))
            {
                return false;
            }

            return new LicenseVerification().GetLicenseCount(ServerRuntimeContext.CurrentRuntimeContext.DBConnection, productCode) > 0;
        }

        public ModeType GetMode()
        {
            return _integrationPartner != null && _integrationPartner.TestMode ? ModeType.Test : ModeType.Production;
        }

        public string GetRootURL(ModeType mode)
        {
            return _settings.Elements("RootUrl").FirstOrDefault(e => (string)e.Attribute("Mode") == mode.ToString())?.Value;
        }

        public string GetEndpoint(EndpointType endpointType)
        {
            return _settings.Elements("Endpoint").FirstOrDefault(e => (string)e.Attribute("Type") == endpointType.ToString())?.Value;
        }

        /// <summary>The endpoint under the root URL of the partner's mode; null when either is not set.</summary>
        public string GetUrl(EndpointType endpointType)
        {
            string rootUrl = GetRootURL(GetMode());
            string endpoint = GetEndpoint(endpointType);
            if (string.IsNullOrEmpty(rootUrl) || string.IsNullOrEmpty(endpoint))
            {
                return null;
            }

            return rootUrl.TrimEnd('/') + "/" + endpoint.TrimStart('/');
        }
    }
}
