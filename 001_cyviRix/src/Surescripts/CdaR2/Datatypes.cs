/*
 * Declares the HL7 v3 datatypes the CDA classes reference, each bound to the HL7 namespace for
 * XmlSerializer. Identifier, code and time types carry their data in attributes and text types in
 * element text. CS derives from CV and CV from CE, so a CS writes the same four code attributes.
 */
namespace Surescripts.CdaR2
{
    using System;
    using System.Xml.Serialization;

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "urn:hl7-org:v3")]
    public partial class II
    {
        [XmlAttribute] public string root { get; set; }
        [XmlAttribute] public string extension { get; set; }
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "urn:hl7-org:v3")]
    public partial class CE
    {
        /// <summary>
        /// A null property omits its attribute, so a CE with only code and codeSystem set writes
        /// just those two.
        /// </summary>
        [XmlAttribute] public string code { get; set; }
        [XmlAttribute] public string codeSystem { get; set; }
        [XmlAttribute] public string codeSystemName { get; set; }
        [XmlAttribute] public string displayName { get; set; }
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "urn:hl7-org:v3")]
    public partial class CV : CE
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "urn:hl7-org:v3")]
    public partial class CS : CV
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "urn:hl7-org:v3")]
    public partial class ST
    {
        /// <summary>
        /// Every text node of the element lands in this array, and on writing the strings run
        /// together with no separator, so "Discharge" and " Summary" give Discharge Summary.
        /// </summary>
        [XmlText] public string[] Text { get; set; }
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "urn:hl7-org:v3")]
    public partial class ON
    {
        [XmlText] public string[] Text { get; set; }
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "urn:hl7-org:v3")]
    public partial class PN
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "urn:hl7-org:v3")]
    public partial class AD
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "urn:hl7-org:v3")]
    public partial class TEL
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "urn:hl7-org:v3")]
    public partial class TS
    {
        /// <summary>
        /// Held as the raw attribute text; nothing here parses or checks its format.
        /// </summary>
        [XmlAttribute] public string value { get; set; }
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "urn:hl7-org:v3")]
    public partial class IVL_TS
    {
    }
}
