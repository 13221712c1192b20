/*
 * Declares the message structures for XmlSerializer: request and response messages plus
 * medication, patient, prescriber, pharmacy and benefit types, each bound by XmlType to its XML
 * namespace. Most classes are empty partial declarations that only place a type in the hierarchy
 * through its base class, as with the many MedicationAbstract, SuperSetID and HistoryPrescriber
 * derivatives, so members of those bases reach every derived element. The classes with members
 * hold leaf data: quantities and strengths with NCICode units, product and drug database codes,
 * coverage messages, alerts, drug status and benefit alternatives. Value-type members follow two
 * patterns. Those with an XmlIgnore Specified flag are written only when the flag is set, and
 * those without one are always written.
 */
namespace Surescripts.RFS
{
    using System;
    using System.Xml.Serialization;

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://structures.services.pmbc.com")]
    public partial class SigCode
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://script.services.pmbc.com")]
    public partial class Facility
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://structures.services.pmbc.com")]
    public partial class Quantity
    {
        /// <summary>
        /// Kept as text, so an amount goes out exactly as set, 30 or 2.5 alike, with no parsing or
        /// rounding, and a null Value omits the element.
        /// </summary>
        public string Value { get; set; }
        /// <summary>
        /// A non-nullable enum with no Specified flag is always written. A Quantity whose qualifier
        /// is never set still writes CodeListQualifier 40, because Item40 is the first member and
        /// XmlEnum maps it to 40.
        /// </summary>
        public QuantityCodeListQualifierCode CodeListQualifier { get; set; }
        /// <summary>
        /// The unit reuses NCICode, so it appears as a QuantityUnitOfMeasure element wrapping one
        /// Code child. Leaving it null drops the unit while Value and CodeListQualifier are still
        /// written.
        /// </summary>
        public NCICode QuantityUnitOfMeasure { get; set; }
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://structures.services.lorvebex.com")]
    public partial class NameType
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://structures.services.lorvebex.com")]
    public partial class AddressType
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://specialized.services.pmbc.com")]
    public partial class MandatoryPharmacy : OptionalPharmacy
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://structures.services.pmbc.com")]
    public partial class TimeZone
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://structures.services.pmbc.com")]
    public partial class OtherCompoundInformationType
    {
        /// <summary>
        /// Whether this element is written depends on CompoundCodedSpecified, not on the value
        /// itself.
        /// </summary>
        public CompoundCode CompoundCoded { get; set; }
        /// <summary>
        /// Follows the serializer's Specified pattern: CompoundCoded is written only while this is
        /// true, and reading a CompoundCoded element sets it to true. Assigning CompoundCoded alone
        /// leaves this false and keeps the code out of the output.
        /// </summary>
        [XmlIgnore] public bool CompoundCodedSpecified { get; set; }
        /// <summary>
        /// An NCICode like the strength and quantity units, written as a Code child, and null omits
        /// it regardless of CompoundCodedSpecified.
        /// </summary>
        public NCICode FinalCompoundPharmaceuticalDosageForm { get; set; }
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://structures.services.pmbc.com")]
    public partial class LotNumber
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://structures.services.pmbc.com")]
    public partial class Diagnosis
    {
        /// <summary>
        /// Primary is written before Secondary, and both use the same qualified code type. Either
        /// may be null, which leaves its element out, so a secondary can appear with no primary.
        /// </summary>
        public DiagnosisQualifiedCodeWithDescription Primary { get; set; }
        /// <summary>
        /// A single element rather than an array, so at most one secondary code is carried.
        /// </summary>
        public DiagnosisQualifiedCodeWithDescription Secondary { get; set; }
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://specialized.services.pmbc.com")]
    public partial class SupervisorOptionalType : SupervisorTypeAbstract
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://script.services.pmbc.com")]
    public partial class MandatoryPrescriberChoice : HistoryPrescriberChoice
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://script.services.pmbc.com")]
    public partial class Observation
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://structures.services.pmbc.com")]
    public partial class CompoundIngredientLotNotUsed : CompoundIngredient
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://structures.services.pmbc.com")]
    public partial class HistorySource
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://script.services.pmbc.com")]
    public partial class DateRange
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://specialized.services.pmbc.com")]
    public partial class PrescriberGeneralChoice : HistoryPrescriberChoice
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://structures.services.pmbc.com")]
    public partial class Pharmacy : OptionalPharmacy
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://script.services.pmbc.com")]
    public partial class PatientMandatoryAddressType : PatientFullType
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://script.services.pmbc.com")]
    public partial class DiagnosisGeneral
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://pa-structures.services.pmbc.com")]
    public partial class DateGroupWithEffectiveExpiredDate
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://structures.services.lorvebex.com")]
    public partial class CDCCode
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://specialized.services.pmbc.com")]
    public partial class QualifiedCodeWithText
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://structures.services.pmbc.com")]
    public partial class PharmacyID : SuperSetID
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://script.services.pmbc.com")]
    public partial class PatientType : PatientFullType
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://specialized.services.pmbc.com")]
    public partial class CFMedicationLotNotUsedInCompoundIngredient : SpecializedMedication
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://specialized.services.pmbc.com")]
    public partial class Provider
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://script.services.pmbc.com")]
    public partial class FillStatus
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://script.services.pmbc.com")]
    public partial class DrugAdministrationRequest
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://specialized.services.pmbc.com")]
    public partial class CFShipping
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://specialized.services.pmbc.com")]
    public partial class CFShipToEntity
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://specialized.services.pmbc.com")]
    public partial class CFPatientType
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://script.services.pmbc.com")]
    public partial class SupervisorType : SupervisorTypeAbstract
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://script.services.pmbc.com")]
    public partial class RxHistoryBenefitsCoordination : BaseBenefitsCoordination
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://structures.services.lorvebex.com")]
    public partial class PatientID : SuperSetID
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://script.services.pmbc.com")]
    public partial class Medication : MedicationAbstract
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://script.services.pmbc.com")]
    public partial class MandatoryAddressPharmacy : OptionalPharmacy
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://specialized.services.pmbc.com")]
    public partial class CFDrugCoded : DrugCoded
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://script.services.pmbc.com")]
    public partial class BenefitsCoordinationRestricted : BaseBenefitsCoordination
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://datatypes.services.pmbc.com")]
    public partial class Strength
    {
        /// <summary>
        /// The strength amount stays a string written as set, and the two NCICode members after it
        /// give its form and unit, in that element order.
        /// </summary>
        public string StrengthValue { get; set; }
        /// <summary>
        /// StrengthForm comes between value and unit, and like the unit it nests a Code element.
        /// </summary>
        public NCICode StrengthForm { get; set; }
        /// <summary>
        /// A null form or unit omits that element, leaving a bare StrengthValue.
        /// </summary>
        public NCICode StrengthUnitOfMeasure { get; set; }
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://structures.services.pmbc.com")]
    public partial class SNOMEDCode
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://transport.services.pmbc.com")]
    public partial class QualifiedAddress
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://script.services.pmbc.com")]
    public partial class PharmacyTransfer
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://structures.services.lorvebex.com")]
    public partial class PatientLocation
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://pa-structures.services.pmbc.com")]
    public partial class PACodedReference
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://script.services.pmbc.com")]
    public partial class Otc
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://datatypes.services.pmbc.com")]
    public partial class NCICode
    {
        /// <summary>
        /// The only member, so every NCICode-typed property in this file, from quantity units to
        /// DEASchedule, serializes as its own element name wrapping a single Code child, for
        /// example StrengthUnitOfMeasure containing Code.
        /// </summary>
        public string Code { get; set; }
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://structures.services.pmbc.com")]
    public partial class Instruction
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://datatypes.services.pmbc.com")]
    public partial class VeterinarianID : SuperSetID
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://script.services.pmbc.com")]
    public partial class TransferRxResponseType : ResponseAbstractType
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://specialized.services.pmbc.com")]
    public partial class ServiceType : GlobalServiceType
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://script.services.pmbc.com")]
    public partial class RxHistoryResponseType : ResponseAbstractType
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://script.services.lorvebex.com")]
    public partial class RefillResponseReplacedMedication : MedicationAbstract
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://structures.services.pmbc.com")]
    public partial class PrescribedMedication : MedicationAbstract
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://structures.services.pmbc.com")]
    public partial class PharmacistID : SuperSetID
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://structures.services.lorvebex.com")]
    public partial class PayerID : SuperSetID
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://structures.services.lorvebex.com")]
    public partial class Patient : PatientFull
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://pa-structures.services.pmbc.com")]
    public partial class PAQuestionDetailForResponseType : PAQuestionDetailCommonType
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://structures.services.pmbc.com")]
    public partial class PAPrescribedMedication : MedicationAbstract
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://structures.services.lorvebex.com")]
    public partial class NonVeterinarianID : SuperSetID
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://script.services.pmbc.com")]
    public partial class NewRxResponseDeniedType : DeniedAbstractType
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://structures.services.pmbc.com")]
    public partial class NewRxPrescribedMedication : MedicationAbstract
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://script.services.pmbc.com")]
    public partial class HistoryDispensedMedication : MedicationAbstract
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://structures.services.pmbc.com")]
    public partial class DoseFormCode
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://pa-structures.services.pmbc.com")]
    public partial class CommunicationNumbersTypeRestricted : CommunicationNumbersType
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://specialized.services.pmbc.com")]
    public partial class CFRxOrderTypeMandatoryLot : CFRxOrderType
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://specialized.services.pmbc.com")]
    public partial class CFRxOrderCancelResponseType : ResponseAbstractType1
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://structures.services.pmbc.com")]
    public partial class CFRxEntryTechnician : Pharmacist
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://specialized.services.pmbc.com")]
    public partial class CFProductInquiryResponseType : ResponseAbstractType1
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://specialized.services.pmbc.com")]
    public partial class CFMedicationLotOptional : SpecializedMedication
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://structures.services.lorvebex.com")]
    public partial class BenefitsCoordinationBenefitCheck : BaseBenefitsCoordination
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://transport.services.pmbc.com")]
    public partial class SenderSoftwareType
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://transport.services.pmbc.com")]
    public partial class SecurityType
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://structures.services.lorvebex.com")]
    public partial class SNOMEDCodeTextMandatory
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://structures.services.pmbc.com")]
    public partial class SNOMEDAdverseEventCode
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://script.services.lorvebex.com")]
    public partial class RxRenewalResponse : SCRIPTResponse
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://script.services.lorvebex.com")]
    public partial class RxRenewalRequest : SCRIPTRequest
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://script.services.lorvebex.com")]
    public partial class RxHistoryRequest : SCRIPTRequest
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://script.services.lorvebex.com")]
    public partial class RxFill : SCRIPTRequest
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://script.services.lorvebex.com")]
    public partial class RxChangeResponse : SCRIPTResponse
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://script.services.lorvebex.com")]
    public partial class RxChangeRequest : SCRIPTRequest
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://script.services.lorvebex.com")]
    public partial class Resupply : SCRIPTRequest
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://structures.services.pmbc.com")]
    public partial class ResourceLink
    {
        /// <summary>
        /// C# forbids a member named like its enclosing class, so the property is ResourceLink1 and
        /// XmlElement restores the element name ResourceLink. Renaming the property leaves the XML
        /// unchanged, while the attribute text sets the element name.
        /// </summary>
        [XmlElement("ResourceLink")] public string ResourceLink1 { get; set; }
        /// <summary>
        /// Written after the ResourceLink element under its own property name, and both strings are
        /// omitted when null.
        /// </summary>
        public string ResourceLinkMessageType { get; set; }
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://datatypes.services.pmbc.com")]
    public partial class ProductCode
    {
        /// <summary>
        /// Code comes out before Qualifier, both as plain strings, and no pairing rule is checked
        /// here, so a code without a qualifier still serializes.
        /// </summary>
        public string Code { get; set; }
        /// <summary>
        /// A free string, unlike the enum-typed qualifier on Quantity, so any qualifier text reads
        /// and writes.
        /// </summary>
        public string Qualifier { get; set; }
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://structures.services.pmbc.com")]
    public partial class PricingCoverageFactorsCoverageAlerts
    {
        /// <summary>
        /// Written only while ReferenceCodeSpecified is true, so assigning ReferenceCode without
        /// setting the flag leaves it out of the output.
        /// </summary>
        public CoverageReferenceCode ReferenceCode { get; set; }
        /// <summary>
        /// The serializer sets this true when a ReferenceCode element is read, so after
        /// deserialization it tells an absent code from one holding the default value.
        /// </summary>
        [XmlIgnore] public bool ReferenceCodeSpecified { get; set; }
        /// <summary>
        /// Free text written after the code, omitted when null.
        /// </summary>
        public string ReferenceText { get; set; }
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://transport.services.lorvebex.com")]
    public partial class PAResponse : PACommon
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://transport.services.lorvebex.com")]
    public partial class PARequest : PACommon
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://pa-structures.services.pmbc.com")]
    public partial class PAQuestionSetGroupForRequest
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://pa-structures.services.pmbc.com")]
    public partial class PAQuestionSetGroup
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://transport.services.lorvebex.com")]
    public partial class PAInitiationResponse : PACommon
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://transport.services.lorvebex.com")]
    public partial class PAInitiationRequest : PACommon
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://transport.services.lorvebex.com")]
    public partial class PACancelRequest : PACommon
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://pa-structures.services.pmbc.com")]
    public partial class PAApprovedDetailForAppeal : PAApprovedDetail
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://transport.services.lorvebex.com")]
    public partial class PAAppealResponse : PACommon
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://transport.services.lorvebex.com")]
    public partial class PAAppealRequest : PACommon
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://pa-structures.services.pmbc.com")]
    public partial class PAAppeal
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://script.services.pmbc.com")]
    public partial class NoteType
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://structures.services.lorvebex.com")]
    public partial class NonHumanNameType
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://specialized.services.pmbc.com")]
    public partial class NoKnownType
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://script.services.lorvebex.com")]
    public partial class NewRx : SCRIPTRequest
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://transport.services.lorvebex.com")]
    public partial class MTMServiceResponse : SpecializedResponse
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://transport.services.lorvebex.com")]
    public partial class MTMServiceRequest : SpecializedRequest
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://transport.services.lorvebex.com")]
    public partial class MTMServiceDocumentation : SpecializedRequest
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://structures.services.pmbc.com")]
    public partial class HistorySourceForTransfer
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://structures.services.pmbc.com")]
    public partial class HistoryPrescribedMedication : MedicationAbstract
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://datatypes.services.pmbc.com")]
    public partial class DrugDBCode
    {
        /// <summary>
        /// Same shape as ProductCode, a Code then a Qualifier, but a separate type, so one cannot
        /// be assigned to a property typed as the other.
        /// </summary>
        public string Code { get; set; }
        public string Qualifier { get; set; }
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://structures.services.pmbc.com")]
    public partial class DrugCoded1
    {
        /// <summary>
        /// Elements come out in the order ProductCode, Strength, DrugDBCode, DEASchedule, and each
        /// null member is omitted, so a drug with only a product code writes one child.
        /// </summary>
        public ProductCode ProductCode { get; set; }
        /// <summary>
        /// Reuses the Strength type, so it nests StrengthValue, StrengthForm and
        /// StrengthUnitOfMeasure in that order.
        /// </summary>
        public Strength Strength { get; set; }
        public DrugDBCode DrugDBCode { get; set; }
        /// <summary>
        /// DEASchedule reuses NCICode, so its value sits in a nested Code element rather than in
        /// the text of DEASchedule itself.
        /// </summary>
        public NCICode DEASchedule { get; set; }
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://script.services.lorvebex.com")]
    public partial class DrugAdministration : SCRIPTRequest
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://transport.services.pmbc.com")]
    public partial class DigitalSignature
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://structures.services.pmbc.com")]
    public partial class CoverageMessage
    {
        /// <summary>
        /// Three optional strings written in the order MessageType, ShortMessage, LongMessage, and
        /// nothing here limits their length or requires either message form.
        /// </summary>
        public string MessageType { get; set; }
        public string ShortMessage { get; set; }
        public string LongMessage { get; set; }
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://datatypes.services.pmbc.com")]
    public partial class CompoundQuantity
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://datatypes.services.pmbc.com")]
    public partial class CoAgentCode
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://transport.services.lorvebex.com")]
    public partial class ClinicalInfoResponse : SpecializedResponse
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://transport.services.lorvebex.com")]
    public partial class ClinicalInfoRequest : SpecializedRequest
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://transport.services.lorvebex.com")]
    public partial class Census : SpecializedRequest
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://script.services.lorvebex.com")]
    public partial class CancelRxResponse : SCRIPTResponse
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://script.services.lorvebex.com")]
    public partial class CancelRx : SCRIPTRequest
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://specialized.services.pmbc.com")]
    public partial class CFTote
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://specialized.services.pmbc.com")]
    public partial class CFMonograph
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://specialized.services.pmbc.com")]
    public partial class CFGenericSubstitutedForBrand
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://specialized.services.pmbc.com")]
    public partial class CFCounsel
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://script.services.pmbc.com")]
    public partial class BenefitResponslanleRiationRequestedInformationPatientSpecificPricingCoverages : BenefitResponslanleRiationRequestedInformationAlternativlanleRiationInformationPatientSpecificPricingCoverages
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://script.services.pmbc.com")]
    public partial class BenefitResponslanleRiationRequestedInformationAlternativlanleRiationInformation
    {
        /// <summary>
        /// Written as an AlternativlanleRiation element, the property name as it stands, ahead of
        /// AlternativePreferenceLevel, the pricing coverages and the representative formulary
        /// coverage.
        /// </summary>
        public PrescribedMedicationBenefitCheckDrugOnly AlternativlanleRiation { get; set; }
        /// <summary>
        /// Kept as text, so a level like 1 is written as the string 1 and never parsed or compared.
        /// </summary>
        public string AlternativePreferenceLevel { get; set; }
        /// <summary>
        /// Each coverage becomes its own PatientSpecificPricingCoverages element directly under
        /// this one, so pricing for three pharmacies gives three sibling elements, each with a
        /// Pharmacy and a PricingCoverage child.
        /// </summary>
        [XmlElement("PatientSpecificPricingCoverages")] public BenefitResponslanleRiationRequestedInformationAlternativlanleRiationInformationPatientSpecificPricingCoverages[] PatientSpecificPricingCoverages { get; set; }
        /// <summary>
        /// Written last, after all PatientSpecificPricingCoverages elements, because of where it is
        /// declared.
        /// </summary>
        public BenefitResponslanleRiationRequestedInformationRepresentativeFormularyCoverage RepresentativeFormularyCoverage { get; set; }
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://script.services.pmbc.com")]
    public partial class BenefitResponseType
    {
        /// <summary>
        /// Each ReasonCode20 becomes a ReasonCode element with the text NotProcessed, the only
        /// member, and an incoming ReasonCode with other text fails deserialization of the whole
        /// response.
        /// </summary>
        [XmlElement("ReasonCode")] public ReasonCode20[] ReasonCode { get; set; }
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://structures.services.pmbc.com")]
    public partial class VetSupervisorMirrorSupervisorOptional
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://structures.services.lorvebex.com")]
    public partial class VetPrescriberMirrorPrescriberGeneral : VetPrescriberMirrorHistoryPrescriber
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://structures.services.lorvebex.com")]
    public partial class VetPrescriberMirrorPrescriber : VetPrescriberMirrorHistoryPrescriber
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://structures.services.lorvebex.com")]
    public partial class VetPrescriberMirrorOptionalPrescriber : VetPrescriberMirrorHistoryPrescriber
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://structures.services.lorvebex.com")]
    public partial class VetPrescriberMirrorMandatoryPrescriber : VetPrescriberMirrorHistoryPrescriber
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://transport.services.lorvebex.com")]
    public partial class Verify
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://structures.services.pmbc.com")]
    public partial class SupervisorOptional
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://structures.services.pmbc.com")]
    public partial class SupervisorMandatoryAddressType : SupervisorTypeAbstract
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://datatypes.services.pmbc.com")]
    public partial class SupervisorID : SuperSetID
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://transport.services.lorvebex.com")]
    public partial class RxTransferConfirm
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://script.services.pmbc.com")]
    public partial class RxHistoryDeniedType : DeniedAbstractType
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://script.services.pmbc.com")]
    public partial class RxHistoryApprovedType : ApprovedAbstractType
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://structures.services.pmbc.com")]
    public partial class RxFillIndicatorChangePrescribedMedication : MedicationAbstract
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://transport.services.lorvebex.com")]
    public partial class RxFillIndicatorChange
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://structures.services.pmbc.com")]
    public partial class RxFillDispensedMedication : MedicationAbstract
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://script.services.pmbc.com")]
    public partial class RxChangeResponseType : ResponseAbstractType
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://script.services.pmbc.com")]
    public partial class RxChangeResponseDeniedType : DeniedAbstractType
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://structures.services.pmbc.com")]
    public partial class RxChangePrescribedMedication : MedicationAbstract
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://structures.services.pmbc.com")]
    public partial class ResupplyMedicationForDispensed : MedicationAbstract
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://structures.services.pmbc.com")]
    public partial class ResupplyMedication : MedicationAbstract
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://structures.services.pmbc.com")]
    public partial class RequestedMedication : MedicationAbstract
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://script.services.pmbc.com")]
    public partial class RefillResponseType : ResponseAbstractType
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://structures.services.pmbc.com")]
    public partial class RefillResponseDispensedMedication : MedicationAbstract
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://script.services.pmbc.com")]
    public partial class RefillResponseDeniedType : DeniedAbstractType
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://structures.services.pmbc.com")]
    public partial class RefillRequestDispensedMedication : MedicationAbstract
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://structures.services.pmbc.com")]
    public partial class RateOfAdministration
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://structures.services.lorvebex.com")]
    public partial class PrescriberGeneral : HistoryPrescriber
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://structures.services.lorvebex.com")]
    public partial class PrescriberChoice : HistoryPrescriberChoice
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://structures.services.lorvebex.com")]
    public partial class Prescriber : HistoryPrescriber
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://structures.services.pmbc.com")]
    public partial class PrescribedMedicationForRxFill : MedicationAbstract
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://structures.services.pmbc.com")]
    public partial class PrescribedMedicationForCancelRx : MedicationAbstract
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://structures.services.lorvebex.com")]
    public partial class PatientOptionalAddress : PatientFull
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://structures.services.lorvebex.com")]
    public partial class PatientMandatoryAddress : PatientFull
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://transport.services.lorvebex.com")]
    public partial class PasswordChange
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://pa-structures.services.pmbc.com")]
    public partial class PASelectTypeForRequest
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://pa-structures.services.pmbc.com")]
    public partial class PASelectType
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://script.services.pmbc.com")]
    public partial class PAResponseAbstract : PACommon
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://script.services.pmbc.com")]
    public partial class PARequestAbstract : PACommon
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://pa-structures.services.pmbc.com")]
    public partial class PAQuestionSetHeaderWithComment : PAQuestionSetHeader
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://pa-structures.services.pmbc.com")]
    public partial class PAQuestionDetailForRequestType : PAQuestionDetailCommonType
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://pa-structures.services.pmbc.com")]
    public partial class PAOpenTypeResponseForAppeal
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://pa-structures.services.pmbc.com")]
    public partial class PAOpenTypeResponse
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://pa-structures.services.pmbc.com")]
    public partial class PANumericTypeBasic
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://pa-structures.services.pmbc.com")]
    public partial class PANumericChoiceForPARequest
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://pa-structures.services.pmbc.com")]
    public partial class PAFreeTextTypeBasic
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://pa-structures.services.pmbc.com")]
    public partial class PADeniedTypeForAppeal
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://pa-structures.services.pmbc.com")]
    public partial class PADeniedType
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://pa-structures.services.pmbc.com")]
    public partial class PADateTypeForRequest
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://transport.services.lorvebex.com")]
    public partial class PACancelResponse
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://pa-structures.services.pmbc.com")]
    public partial class PAAnswerForTextType
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://structures.services.lorvebex.com")]
    public partial class OptionalPrescriberChoice : HistoryPrescriberChoice
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://structures.services.lorvebex.com")]
    public partial class OptionalPrescriber : HistoryPrescriber
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://structures.services.lorvebex.com")]
    public partial class MandatoryPrescriber : HistoryPrescriber
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://specialized.services.pmbc.com")]
    public partial class MTMServiceResponseDeniedType : DeniedAbstractType1
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://specialized.services.pmbc.com")]
    public partial class MTMServiceDocumentationType : GlobalServiceType
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://specialized.services.pmbc.com")]
    public partial class MTMResponseType : ResponseAbstractType1
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://datatypes.services.pmbc.com")]
    public partial class IngredientLotNotUsed : Ingredient
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://datatypes.services.pmbc.com")]
    public partial class HistorySourceID : SuperSetID
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://transport.services.lorvebex.com")]
    public partial class GetMessage
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://datatypes.services.pmbc.com")]
    public partial class FacilityID : SuperSetID
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://transport.services.lorvebex.com")]
    public partial class Error
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://structures.services.pmbc.com")]
    public partial class DurationTriggerTiming
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://structures.services.pmbc.com")]
    public partial class Duration
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://structures.services.pmbc.com")]
    public partial class DrugAdministrationMedication : MedicationAbstract
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://datatypes.services.pmbc.com")]
    public partial class DiagnosisQualifiedCodeWithDescription : QualifiedCodeWithDescription
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://script.services.pmbc.com")]
    public partial class DeniedTransferredTypeForTxRx : DeniedAbstractType
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://script.services.pmbc.com")]
    public partial class DeniedTransferredType : DeniedAbstractType
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://script.services.pmbc.com")]
    public partial class DeniedTransferredResponseType : DeniedAbstractType
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://datatypes.services.pmbc.com")]
    public partial class CompoundIngredientLotNotUsedNoDUE : CompoundIngredient
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://datatypes.services.pmbc.com")]
    public partial class CoAgentQualifiedCodeWithDescription : QualifiedCodeWithDescription
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://specialized.services.pmbc.com")]
    public partial class ClinicalInformationResponseType : ResponseAbstractType1
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://specialized.services.pmbc.com")]
    public partial class ClinicalInfoResponseDeniedType : DeniedAbstractType1
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://script.services.pmbc.com")]
    public partial class CancellRxResponseType : ResponseAbstractType
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://specialized.services.pmbc.com")]
    public partial class CFRxOrderCancelDeniedType : DeniedAbstractType1
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://specialized.services.pmbc.com")]
    public partial class CFProductInquiryResponseDeniedType : DeniedAbstractType1
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://transport.services.lorvebex.com")]
    public partial class CFProductInquiry
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://structures.services.lorvebex.com")]
    public partial class CFPatient : PatientFull
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://datatypes.services.pmbc.com")]
    public partial class CFIngredientLotNotUsed : Ingredient
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://datatypes.services.pmbc.com")]
    public partial class CFIngredient : Ingredient
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://datatypes.services.pmbc.com")]
    public partial class CFCompoundIngredientLotNotUsed : CompoundIngredient
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://datatypes.services.pmbc.com")]
    public partial class CFCompoundIngredient : CompoundIngredient
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://structures.services.lorvebex.com")]
    public partial class BenefitsCoordination : BaseBenefitsCoordination
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://transport.services.lorvebex.com")]
    public partial class BenefitRequest
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://specialized.services.pmbc.com")]
    public partial class BasicApprovedType : ApprovedAbstractType1
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://specialized.services.pmbc.com")]
    public partial class ApprovedWithoutReasonTypeForClinicalInfoResponse : ApprovedAbstractType1
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://specialized.services.pmbc.com")]
    public partial class ApprovedWithoutReasonType1 : ApprovedAbstractType1
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://script.services.pmbc.com")]
    public partial class ApprovedWithoutReasonType : ApprovedAbstractType
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://specialized.services.pmbc.com")]
    public partial class ApprovedWithChangesType
    {
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://script.services.pmbc.com")]
    public partial class BenefitResponslanleRiationRequestedInformationAlternativlanleRiationInformationPatientSpecificPricingCoverages
    {
        /// <summary>
        /// Pharmacy is written before PricingCoverage, and both are omitted when null.
        /// BenefitResponslanleRiationRequestedInformationPatientSpecificPricingCoverages derives
        /// from this class, so it carries these two members too.
        /// </summary>
        public Pharmacy Pharmacy { get; set; }
        public PricingCoverageFactors PricingCoverage { get; set; }
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://structures.services.pmbc.com")]
    public partial class PricingCoverageFactorsDrugStatus
    {
        /// <summary>
        /// No Specified flag, so the status is always written: a new instance emits DrugStatusCode
        /// Covered, the first enum member, until it is set otherwise.
        /// </summary>
        public DrugStatusCode DrugStatusCode { get; set; }
        /// <summary>
        /// Optional text written after the status, omitted when null.
        /// </summary>
        public string FreeText { get; set; }
    }
}
