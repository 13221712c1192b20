/*
 * Describes a CDA R2 clinical document header for XmlSerializer, rooted at a ClinicalDocument
 * element in the HL7 v3 namespace. Each class maps one element. Plain properties become child
 * elements named after the property, XmlAttribute properties become attributes, and arrays marked
 * XmlElement repeat flat under their parent. Data nests from the document through recordTarget,
 * author and custodian down to the patient role, the assigned author and the custodian
 * organization. All classes are partial, so the patient role, AD, TEL and PN receive further
 * members in the other CdaR2 files.
 */
namespace Surescripts.CdaR2
{
    using System;
    using System.Xml.Serialization;

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "urn:hl7-org:v3")]
    [XmlRoot("ClinicalDocument", Namespace = "urn:hl7-org:v3", IsNullable = false)]
    public partial class POCD_MT000040ClinicalDocument
    {
        /// <summary>
        /// The serializer writes elements in declaration order, so realmCode leads and component
        /// closes the document, and reordering these properties reorders the output. Each CS here
        /// becomes its own realmCode element, and a null array writes none.
        /// </summary>
        [XmlElement("realmCode")] public CS[] realmCode { get; set; }
        public POCD_MT000040InfrastructureRoottypeId typeId { get; set; }
        [XmlElement("templateId")] public II[] templateId { get; set; }
        public II id { get; set; }
        public CE code { get; set; }
        public ST title { get; set; }
        public TS effectiveTime { get; set; }
        public CE confidentialityCode { get; set; }
        public CS languageCode { get; set; }
        /// <summary>
        /// recordTarget and author repeat the same way, so a document with two patients carries two
        /// recordTarget elements side by side with no wrapper.
        /// </summary>
        [XmlElement("recordTarget")] public POCD_MT000040RecordTarget[] recordTarget { get; set; }
        [XmlElement("author")] public POCD_MT000040Author[] author { get; set; }
        public POCD_MT000040Custodian custodian { get; set; }
        public POCD_MT000040Component2 component { get; set; }
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "urn:hl7-org:v3")]
    public partial class POCD_MT000040InfrastructureRoottypeId
    {
        [XmlAttribute] public string root { get; set; }
        [XmlAttribute] public string extension { get; set; }
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "urn:hl7-org:v3")]
    public partial class POCD_MT000040RecordTarget
    {
        public POCD_MT000040PatientRole patientRole { get; set; }
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "urn:hl7-org:v3")]
    public partial class POCD_MT000040PatientRole
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "urn:hl7-org:v3")]
    public partial class POCD_MT000040Author
    {
        public POCD_MT000040AssignedAuthor assignedAuthor { get; set; }
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "urn:hl7-org:v3")]
    public partial class POCD_MT000040AssignedAuthor
    {
        [XmlElement("id")] public II[] id { get; set; }
        [XmlElement("addr")] public AD[] addr { get; set; }
        [XmlElement("telecom")] public TEL[] telecom { get; set; }
        /// <summary>
        /// Only a POCD_MT000040Person can go here, written as an assignedPerson element. Any other
        /// object makes serialization throw, and reading assignedPerson fills Item with a Person.
        /// </summary>
        [XmlElement("assignedPerson", typeof(POCD_MT000040Person))] public object Item { get; set; }
        public POCD_MT000040Organization representedOrganization { get; set; }
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "urn:hl7-org:v3")]
    public partial class POCD_MT000040Person
    {
        [XmlElement("name")] public PN[] name { get; set; }
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "urn:hl7-org:v3")]
    public partial class POCD_MT000040Organization
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "urn:hl7-org:v3")]
    public partial class POCD_MT000040Custodian
    {
        public POCD_MT000040AssignedCustodian assignedCustodian { get; set; }
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "urn:hl7-org:v3")]
    public partial class POCD_MT000040AssignedCustodian
    {
        public POCD_MT000040CustodianOrganization representedCustodianOrganization { get; set; }
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "urn:hl7-org:v3")]
    public partial class POCD_MT000040CustodianOrganization
    {
        /// <summary>
        /// The custodian organization allows several id elements but only one name, addr and
        /// telecom each, unlike the assigned author, whose addresses and telecoms repeat.
        /// </summary>
        [XmlElement("id")] public II[] id { get; set; }
        public ON name { get; set; }
        public AD addr { get; set; }
        public TEL telecom { get; set; }
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "urn:hl7-org:v3")]
    public partial class POCD_MT000040Component2
    {
    }
}
