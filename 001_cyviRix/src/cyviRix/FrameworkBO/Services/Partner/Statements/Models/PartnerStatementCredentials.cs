/*
 * XML-serializable credentials for statement partners: whether financial centers are used, the
 * list of centers, the entry used when they are not, and a maximum number of responsible parties.
 * Each center node stores its partner id, Guid and name as XML attributes, and the Guid is kept as
 * a string.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace cyviRix.FrameworkBO.Services.Partner.Statements.Models
{
    [Serializable]
    [XmlRoot]
    public class PartnerStatementCredentials
    {
        [XmlAttribute]
        public bool UseFinancialCenters { get; set; }

        [XmlElement]
        public List<PartnerStatementFinancialCenterNode> FinancialCenters { get; set; }

        [XmlElement]
        public PartnerStatementFinancialCenterNode NoFinancialCenter { get; set; }

        [XmlElement]
        public int MaxResponsibleParties { get; set; }
    }

    [Serializable]
    [XmlRoot]
    public class PartnerStatementFinancialCenterNode
    {
        [XmlAttribute]
        public string PartnerId { get; set; }

        [XmlAttribute]
        public string Guid { get; set; }
        [XmlAttribute]
        public string Name { get; set; }
    }
}
