/*
 * XmlSerializer shape for a credential block. The URLs, license key, subscriber id and password
 * are attributes of the root element. Each service site is a repeated ServiceSite child element
 * carrying facility id, name and Guid attributes.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace cyviRix.FrameworkBO.WebServices.RestClients.RALMEFENImmsLink.DTO

{
    [Serializable, XmlRoot]
    public class RALMEFENImmsLinkCredentials
    {
        [XmlAttribute] public string NorsaviaProductionUrl { get; set; }
        [XmlAttribute] public string NorsaviaTestUrl { get; set; }
        [XmlAttribute] public string RALMEFENImmslinkUrl { get; set; }
        [XmlAttribute] public string LicenseKey { get; set; }
        [XmlAttribute] public string SubscriberID { get; set; }
        [XmlAttribute] public string Password { get; set; }
        /// <summary>
        /// XmlElement on a list writes each item as a sibling ServiceSite element, with no wrapping
        /// element around them.
        /// </summary>
        [XmlElement] public List<ServiceSiteNode> ServiceSite { get; set; }
        public RALMEFENImmsLinkCredentials()
        {
        }
    }

    [Serializable, XmlRoot]
    public class ServiceSiteNode
    {
        [XmlAttribute] public string FacilityID { get; set; }
        [XmlAttribute] public string FacilityName { get; set; }
        [XmlAttribute] public string Guid { get; set; }
    }

}
