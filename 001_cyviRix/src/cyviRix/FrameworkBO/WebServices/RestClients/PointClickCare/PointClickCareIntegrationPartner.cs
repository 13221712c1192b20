/*
 * Holds an integration partner's connection and formatting settings and moves them to and from a
 * small XML block. The string constructor reads each setting from a same-named child of the root
 * element. ToXML writes those element names back, so the two must stay in step when a field is
 * added.
 */
using System.Security;
using System.Xml.Linq;

namespace cyviRix.FrameworkBO.WebServices.RestClients.PointClickCare
{
    public class PointClickCareIntegrationPartner
    {
        public string FormattingModel { get; set; }
        public string DocumentCategory { get; set; }

        public string PointClickCareURL { get; set; }
        public string Key { get; set; }
        public string Secret { get; set; }
        /// <summary>
        /// Neither the XML constructor nor ToXML carries this flag, so after parsing it keeps its
        /// default of false.
        /// </summary>
        public bool TestMode { get; set; }
        public string OrganizationUid { get; set; }
        public string FacilityId { get; set; }
        public PointClickCareIntegrationPartner()
        {
            
        }
        public PointClickCareIntegrationPartner(string xml)
        {
            // Null, empty or blank input leaves every property null instead of throwing; malformed
            // XML still throws from Parse.
            if (string.IsNullOrWhiteSpace(xml)) { return; }
            XDocument doc = XDocument.Parse(xml);
            var pointClickCare = doc?.Element("PointClickCare");
            // A missing root or child yields null through the conditional access chain. For
            // example, XML without FacilityId leaves FacilityId null.
            PointClickCareURL = pointClickCare?.Element("PointClickCareURL")?.Value;
            Key = pointClickCare?.Element("Key")?.Value;
            Secret = pointClickCare?.Element("Secret")?.Value;
            OrganizationUid = pointClickCare?.Element("OrganizationUid")?.Value;
            DocumentCategory = pointClickCare?.Element("DocumentCategory")?.Value;
            FormattingModel = pointClickCare?.Element("FormattingModel")?.Value;
            FacilityId = pointClickCare?.Element("FacilityId")?.Value;
        }

        /// <summary>
        /// Builds the XML from the arguments, not from the instance properties; values are escaped
        /// so that characters such as the ampersand remain readable by the constructor's Parse.
        /// </summary>
        public string ToXML(string PointClickCareURL, string Key, string Secret, string OrganizationUid,
             string FormattingModel,  string documentCategory, string FacilityId)
        {
            return $@"<PointClickCare><FormattingModel>{SecurityElement.Escape(FormattingModel)}</FormattingModel><DocumentCategory>{SecurityElement.Escape(documentCategory)}</DocumentCategory><PointClickCareURL>{SecurityElement.Escape(PointClickCareURL)}</PointClickCareURL><Key>{SecurityElement.Escape(Key)}</Key><Secret>{SecurityElement.Escape(Secret)}</Secret><OrganizationUid>{SecurityElement.Escape(OrganizationUid)}</OrganizationUid><FacilityId>{SecurityElement.Escape(FacilityId)}</FacilityId></PointClickCare>";
        }
    }
}
