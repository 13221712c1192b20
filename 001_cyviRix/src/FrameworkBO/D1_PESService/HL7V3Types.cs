/*
 * Declares empty XmlSerializer types in the HL7 v3 XML namespace so that message classes elsewhere
 * in this namespace can name them as member types. Having no members, each one writes only its own
 * element, and on reading, XmlSerializer passes over any child content it has no member for.
 */
using System;
using System.Xml.Serialization;

namespace FrameworkBO.D1_PESService
{
    // HL7 v3 data types and message parts the generated PES message classes of this folder are declared with.

    [Serializable, XmlType(Namespace = "urn:hl7-org:v3")] public class II { }
    [Serializable, XmlType(Namespace = "urn:hl7-org:v3")] public class CS { }
    [Serializable, XmlType(Namespace = "urn:hl7-org:v3")] public class CE { }
    [Serializable, XmlType(Namespace = "urn:hl7-org:v3")] public class ST { }
    [Serializable, XmlType(Namespace = "urn:hl7-org:v3")] public class SC { }
    [Serializable, XmlType(Namespace = "urn:hl7-org:v3")] public class TS { }
    [Serializable, XmlType(Namespace = "urn:hl7-org:v3")] public class SXCM_TS { }
    [Serializable, XmlType(Namespace = "urn:hl7-org:v3")] public class INT { }
    /// <summary>
    /// TypeName keeps the dotted HL7 names, which aren't valid C# identifiers, as the XML type
    /// names while the classes drop the dots.
    /// </summary>
    [Serializable, XmlType(TypeName = "all.InfrastructureRoot.typeId", Namespace = "urn:hl7-org:v3")] public class allInfrastructureRoottypeId { }
    [Serializable, XmlType(TypeName = "all.InfrastructureRoot.templateId", Namespace = "urn:hl7-org:v3")] public class allInfrastructureRoottemplateId { }
    [Serializable, XmlType(TypeName = "MCCI_MT200100.Receiver", Namespace = "urn:hl7-org:v3")] public class MCCI_MT200100Receiver { }
    [Serializable, XmlType(TypeName = "MCCI_MT200100.RespondTo", Namespace = "urn:hl7-org:v3")] public class MCCI_MT200100RespondTo { }
    [Serializable, XmlType(TypeName = "MCCI_MT200100.Sender", Namespace = "urn:hl7-org:v3")] public class MCCI_MT200100Sender { }
    [Serializable, XmlType(TypeName = "MCCI_MT200100.AttentionLine", Namespace = "urn:hl7-org:v3")] public class MCCI_MT200100AttentionLine { }
    [Serializable, XmlType(Namespace = "urn:hl7-org:v3")] public class RCMR_IN000002UV01 { }
    /// <summary>
    /// Without XmlType, its XML type name is the class name and its namespace is the serializer's
    /// default.
    /// </summary>
    [Serializable] public class AttributeListTypeAttribute { }

    [Serializable, XmlType(Namespace = "urn:hl7-org:v3")]
    public enum participationTargetSubject
    {
        /// <summary>
        /// With no XmlEnum attribute, the only member serializes as its own name, SBJ.
        /// </summary>
        SBJ
    }
}
