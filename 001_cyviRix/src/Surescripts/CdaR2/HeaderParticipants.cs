/*
 * Merges members into the empty AD, TEL, PN and patient role declarations, so the XmlType and
 * Serializable attributes on those declarations also govern these members. It also adds the
 * patient class with its name, coded demographics, birth time and languages.
 */
namespace Surescripts.CdaR2
{
    using System;
    using System.Xml.Serialization;

    // Members of the CDA R2 header classes that the clinical document builders fill (record target, names,
    // addresses, telecoms), in the XmlSerializer form of the classes they extend.

    public partial class AD
    {
        [XmlAttribute("use")] public string use { get; set; }
        /// <summary>
        /// Every address line is its own streetAddressLine element, written before city, state,
        /// postalCode and country in that order, and a null part is left out.
        /// </summary>
        [XmlElement("streetAddressLine")] public string[] streetAddressLine { get; set; }
        [XmlElement("city")] public string city { get; set; }
        [XmlElement("state")] public string state { get; set; }
        [XmlElement("postalCode")] public string postalCode { get; set; }
        [XmlElement("country")] public string country { get; set; }
    }

    public partial class TEL
    {
        [XmlAttribute("use")] public string use { get; set; }
        [XmlAttribute("value")] public string value { get; set; }
    }

    public partial class PN
    {
        [XmlAttribute("use")] public string use { get; set; }
        /// <summary>
        /// Each name part may repeat, so a person with two given names gets two given elements,
        /// placed between prefix and family.
        /// </summary>
        [XmlElement("prefix")] public string[] prefix { get; set; }
        [XmlElement("given")] public string[] given { get; set; }
        [XmlElement("family")] public string[] family { get; set; }
        [XmlElement("suffix")] public string[] suffix { get; set; }
    }

    public partial class POCD_MT000040PatientRole
    {
        [XmlElement("id")] public II[] id { get; set; }
        [XmlElement("addr")] public AD[] addr { get; set; }
        [XmlElement("telecom")] public TEL[] telecom { get; set; }
        /// <summary>
        /// The patient element follows the role's id, addr and telecom elements, and a null patient
        /// omits it.
        /// </summary>
        public POCD_MT000040Patient patient { get; set; }
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "urn:hl7-org:v3")]
    public partial class POCD_MT000040Patient
    {
        [XmlElement("name")] public PN[] name { get; set; }
        public CE administrativeGenderCode { get; set; }
        public TS birthTime { get; set; }
        public CE maritalStatusCode { get; set; }
        public CE raceCode { get; set; }
        public CE ethnicGroupCode { get; set; }
        /// <summary>
        /// Each entry becomes one languageCommunication element that holds only its languageCode.
        /// </summary>
        [XmlElement("languageCommunication")] public POCD_MT000040LanguageCommunication[] languageCommunication { get; set; }
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "urn:hl7-org:v3")]
    public partial class POCD_MT000040LanguageCommunication
    {
        public CS languageCode { get; set; }
    }
}
