/*
 * Declares the code lists the message structures carry, in two forms for XmlSerializer. Closed
 * lists are enums: their members are written and read by their own names unless XmlEnum supplies
 * the text, and element text outside the list makes deserialization throw. Open lists are classes
 * with a single XmlText Value, so the element text passes through unchecked. Each type sits in the
 * XML namespace given by its XmlType attribute. Lists with a similar purpose but different
 * members, such as PharmacyType and PharmacyType1, stay separate types.
 */
namespace Surescripts.RFS
{
    using System;
    using System.Xml.Serialization;

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://structures.services.pmbc.com")]
    public enum PriorAuthorizationStatusCode
    {
        /// <summary>
        /// Serialized by member name, so the element text is exactly A, D, F, N or R. A property of
        /// this type that is never assigned holds A, the first member, and writes it.
        /// </summary>
        A,
        D,
        F,
        N,
        R,
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://script.services.pmbc.com")]
    public partial class MessageFunctionCode
    {
        /// <summary>
        /// Whatever text the element holds is kept as is, with no check against allowed codes in
        /// this class.
        /// </summary>
        [XmlText] public string Value { get; set; }
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://structures.services.pmbc.com")]
    public partial class DrugCoverageStatusCode
    {
        [XmlText] public string Value { get; set; }
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://structures.services.pmbc.com")]
    public partial class DoNotFillCode
    {
        [XmlText] public string Value { get; set; }
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://structures.services.pmbc.com")]
    public enum SubstitutionCodeRestricted
    {
        /// <summary>
        /// XmlEnum maps Item0 to the text 0 and Item1 to 1, because a C# member name cannot start
        /// with a digit. Any other digit in the element fails to read.
        /// </summary>
        [XmlEnum("0")] Item0,
        [XmlEnum("1")] Item1,
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://structures.services.pmbc.com")]
    public partial class SplitScriptIndicator
    {
        [XmlText] public string Value { get; set; }
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://structures.services.pmbc.com")]
    public partial class ReasonForSubstitutionCodeUsed
    {
        [XmlText] public string Value { get; set; }
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://structures.services.pmbc.com")]
    public partial class OrderCaptureMethodCode
    {
        [XmlText] public string Value { get; set; }
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://structures.services.pmbc.com")]
    public partial class RxFillIndicatorType
    {
        [XmlText] public string Value { get; set; }
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://script.services.pmbc.com")]
    public partial class ReasonCode
    {
        [XmlText] public string Value { get; set; }
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://structures.services.pmbc.com")]
    public enum PharmacyType1
    {
        /// <summary>
        /// XmlEnum maps this member to the text 90DayAtRetail, which would begin with a digit as a
        /// name, while Mail, Retail and Specialty go by their own names.
        /// </summary>
        [XmlEnum("90DayAtRetail")] Item90DayAtRetail,
        Mail,
        Retail,
        Specialty,
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://script.services.pmbc.com")]
    public partial class IDStatusCode
    {
        [XmlText] public string Value { get; set; }
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://structures.services.lorvebex.com")]
    public enum GenderCode
    {
        /// <summary>
        /// Only the texts M and F deserialize, because enum text matching is case-sensitive and
        /// lower case throws.
        /// </summary>
        M,
        F,
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://script.services.pmbc.com")]
    public partial class TransferRequestCode
    {
        [XmlText] public string Value { get; set; }
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://structures.services.lorvebex.com")]
    public partial class ResidenceCode
    {
        [XmlText] public string Value { get; set; }
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://pa-structures.services.pmbc.com")]
    public partial class ReasonCode11
    {
        /// <summary>
        /// ReasonCode, ReasonCode10, ReasonCode11 and ReasonCode13 share a shape but are distinct
        /// types, so a value of one cannot be assigned where another is declared.
        /// </summary>
        [XmlText] public string Value { get; set; }
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://datatypes.services.pmbc.com")]
    public enum ProductQualifiersCodeExtended
    {
        /// <summary>
        /// A one-member list: ND is the only text that reads.
        /// </summary>
        ND,
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://structures.services.pmbc.com")]
    public enum PharmacyType
    {
        /// <summary>
        /// Single-letter members serialize as those letters. This list stays separate from
        /// PharmacyType1, whose members are spelled out.
        /// </summary>
        R,
        M,
        S,
        L,
        A,
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://structures.services.pmbc.com")]
    public partial class MIMETypeCode
    {
        /// <summary>
        /// The MIME type text is kept unchanged as the element content, for example text/plain.
        /// </summary>
        [XmlText] public string Value { get; set; }
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://script.services.pmbc.com")]
    public partial class DispensingRequestCode
    {
        [XmlText] public string Value { get; set; }
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://structures.services.pmbc.com")]
    public partial class CCRVersion
    {
        [XmlText] public string Value { get; set; }
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://structures.services.lorvebex.com")]
    public partial class VeterinarianSpecialtyCode
    {
        [XmlText] public string Value { get; set; }
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://transport.services.pmbc.com")]
    public enum TransactionDomainVersionQualifierCode
    {
        /// <summary>
        /// SCRIPT is the only accepted text.
        /// </summary>
        SCRIPT,
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://structures.services.pmbc.com")]
    public partial class SubstitutionCode
    {
        [XmlText] public string Value { get; set; }
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://transport.services.lorvebex.com")]
    public partial class StatusCode
    {
        /// <summary>
        /// An open text class rather than an enum, so unknown status strings read without error.
        /// </summary>
        [XmlText] public string Value { get; set; }
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://structures.services.pmbc.com")]
    public partial class SourceOfInformationCode
    {
        [XmlText] public string Value { get; set; }
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://structures.services.pmbc.com")]
    public partial class SigCodeSystem
    {
        [XmlText] public string Value { get; set; }
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://structures.services.lorvebex.com")]
    public partial class ServiceTypeCode
    {
        [XmlText] public string Value { get; set; }
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://pa-structures.services.pmbc.com")]
    public partial class ReasonCode13
    {
        [XmlText] public string Value { get; set; }
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://pa-structures.services.pmbc.com")]
    public partial class ReasonCode10
    {
        [XmlText] public string Value { get; set; }
    }


    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://transport.services.lorvebex.com")]
    public partial class PrescriptionDeliveryMethod
    {
        [XmlText] public string Value { get; set; }
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://structures.services.lorvebex.com")]
    public partial class PayerResponsibilityCode
    {
        [XmlText] public string Value { get; set; }
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://structures.services.lorvebex.com")]
    public partial class PatientRelationshipCode
    {
        [XmlText] public string Value { get; set; }
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://script.services.pmbc.com")]
    public partial class LTCLevelOfChangeCode
    {
        [XmlText] public string Value { get; set; }
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://script.services.pmbc.com", IncludeInSchema = false)]
    public enum ItemsChoiceType2
    {
        /// <summary>
        /// IncludeInSchema = false leaves this enum out of exported schemas. In XML its members are
        /// still written by name like any other enum.
        /// </summary>
        MedicationDispensed,
        MedicationDispensedAdministered,
        MedicationPrescribed,
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://script.services.pmbc.com", IncludeInSchema = false)]
    public enum ItemChoiceType2
    {
        /// <summary>
        /// Five members, each serialized by name, and a property of this type defaults to Approved.
        /// </summary>
        Approved,
        ApprovedWithChanges,
        Denied,
        DeniedNewPrescriptionToFollow,
        Replace,
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://datatypes.services.lorvebex.com", IncludeInSchema = false)]
    public enum ItemChoiceType
    {
        /// <summary>
        /// Also excluded from schema export, and its default is Date, the first member.
        /// </summary>
        Date,
        DateTime,
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://structures.services.pmbc.com")]
    public enum FirstCopayTerms
    {
        /// <summary>
        /// The single member P is also the default value of any property of this type.
        /// </summary>
        P,
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://structures.services.pmbc.com")]
    public partial class DiagnosisCodeQualifiers
    {
        [XmlText] public string Value { get; set; }
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://transport.services.lorvebex.com")]
    public partial class DescriptionCode
    {
        [XmlText] public string Value { get; set; }
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://structures.services.pmbc.com")]
    public partial class DeliveryRequestCode
    {
        [XmlText] public string Value { get; set; }
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://structures.services.pmbc.com")]
    public partial class DeliveryLocationtCode
    {
        /// <summary>
        /// The type keeps the spelling DeliveryLocationtCode, and that is also its XML type name,
        /// because XmlType sets only a namespace.
        /// </summary>
        [XmlText] public string Value { get; set; }
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://pa-structures.services.pmbc.com")]
    public partial class DateTypeFlag
    {
        [XmlText] public string Value { get; set; }
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://ecl.services.pmbc.com")]
    public enum DrugStatusCode
    {
        /// <summary>
        /// PricingCoverageFactorsDrugStatus always writes this code, so an unset status goes out as
        /// Covered, the first member.
        /// </summary>
        Covered,
        CoveredWithRestrictions,
        NotCovered,
        PharmacyNotFound,
        PharmacyTypeNotSupported,
        ErrorProcessingPharmacyType,
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://ecl.services.pmbc.com")]
    public enum ReasonCode20
    {
        /// <summary>
        /// The only accepted reason. BenefitResponseType repeats it as ReasonCode elements, each of
        /// which must read NotProcessed.
        /// </summary>
        NotProcessed,
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://ecl.services.pmbc.com")]
    public enum QuantityCodeListQualifierCode
    {
        /// <summary>
        /// XmlEnum maps Item40 and Item87 to the texts 40 and 87, while CF, QS and UQ go by name.
        /// Quantity.CodeListQualifier has no Specified flag, so a quantity whose qualifier is never
        /// set writes 40.
        /// </summary>
        [XmlEnum("40")] Item40,
        [XmlEnum("87")] Item87,
        CF,
        QS,
        UQ,
    }
}
