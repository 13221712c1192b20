/*
 * XML-serializable shape of credential settings. The root carries a flag and a production URL as
 * attributes, a list of FinancialCenterNode elements and one separate node. Each node holds its
 * id, username, password, key, guid and name as attributes.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace cyviRix.FrameworkBO.WebServices.RestClients.ClearGage.DTO
{
    [Serializable()]
    [XmlRoot()]
    public class ClearGageCredentials
    {
        [XmlAttribute()]
        public bool UseFinancialCenters { get; set; }
        [XmlAttribute()]
        public string ProductionUrl { get; set; }
        /// <summary>
        /// With XmlElement on a list, XmlSerializer writes no wrapper element: each item becomes a
        /// repeated financialCenters element directly under the root.
        /// </summary>
        [XmlElement()]
        public List<FinancialCenterNode> financialCenters { get; set; }
        [XmlElement()]
        public FinancialCenterNode noFinancialCenter { get; set; }
    }
    [Serializable()]
    [XmlRoot()]
    public class FinancialCenterNode
    {
        [XmlAttribute()]
        public string ClearGageID { get; set; }
        [XmlAttribute()]
        public string Username { get; set; }
        [XmlAttribute()]
        public string Password { get; set; }
        [XmlAttribute()]
        public string Key { get; set; }
        [XmlAttribute()]
        public string Guid { get; set; }
        [XmlAttribute()]
        public string Name { get; set; }
    }
}
