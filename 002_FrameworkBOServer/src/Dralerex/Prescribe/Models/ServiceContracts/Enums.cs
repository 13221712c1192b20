namespace Dralerex.Prescribe.Models.ServiceContracts
{
  using Attributes;
  using System;

  public enum AllergySeverity
  {
    /// <summary>
    /// The codes are attached through Code attributes, so changing an enum value does not change
    /// the code that is sent.
    /// </summary>
    [Code("255604002")]
    Mild = 1,

    [Code("6736007")]
    Moderate = 2,
    
    [Code("24484000")]
    Severe = 3
  }


  public enum CodingSystemName
  {
    /// <summary>
    /// Unknown is 0, so a default or unset value reads as Unknown. Members without an explicit
    /// value are numbered on from here, which means inserting a member shifts every later number.
    /// </summary>
    Unknown = 0,
    /// <summary>
    /// The Oid attribute holds a short code, a display name and the registry OID. Members without
    /// it carry no OID here.
    /// </summary>
    [Oid("LN", "LOINC", "2.16.840.1.113883.6.1")]
    LOINC,
    HCPCS,
    [Oid("C4", "CPT-4", "2.16.840.1.113883.6.12")]
    CPT,
    CDCPHINVS,
    CDCREC,
    CDT,
    CVX,
    [Oid("I10", "ICD-10", "2.16.840.1.113883.6.3")]
    ICD10,
    I10C,
    [Oid("I9", "ICD9", "2.16.840.1.113883.6.42")]
    ICD9,
    I9C,
    MVX,
    NDC,
    RXNORM,
    [Oid("SEX", "AdministrativeSex", "2.16.840.1.113883.18.2")]
    AdministrativeSex,
    SNM,
    [Oid("SCT", "SNOMED-CT", "2.16.840.1.113883.6.96")]
    SNOMED,
    SOP,
    UCUM,
    [Oid("UI", "UNII", "2.16.840.1.113883.4.9")]
    UNII,
    [Oid("NDFRT", "NDF-RT", "2.16.840.1.113883.3.26.1.5")]
    NDFRT,
    Iso6391,
    Iso6392,
    HL70005,
    HL70002,
    HL70066,
    HL70189,
    DralerexSynonymId,
    DralerexConceptId,
    DralerexEthnicGroupId,
    DralerexRaceId,
    DralerexLanguageId,
    DralerexAlternateDescriptionId,
    HL70362,
    cdcgs1vis,
    NCPDP,
    FdbDispensableDrug,
    FdbGenericDispensableDrug,
    FdbIngredient,
    FdbNameDrug,
    FdbAllergenGroup,
    FdbClass,
    FdbRoutedDrug,
    FdbSig,
    FdbHierarchicalIngredient,
    FdbPackagedDrug,
    FdbDosageForm,
    FdbRoute,
  }

  /// <summary>
  /// Only the first member is set to 0, and the rest are numbered by position. Reordering or
  /// inserting members changes any stored or transmitted numbers.
  /// </summary>
  public enum ConversionType
  {
    // Refill Request Accepted or Denied Responses
    [Version(VersionType.All)]
    RefillRequest = 0,

    // RxChangeRequest Message *:
    // Therapeutic Interchange
    // DUR Resolution
    [Version(VersionType.All)]
    RxChange_TherapeuticDUR,

    // Therapeutic Interchange
    // Compliance Conversion
    [Version(VersionType.All)]
    RxChange_TherapeuticCompliance,
 
    // Therapeutic Interchange
    // Inappropriate Days Supply
    [Version(VersionType.All)]
    RxChange_TherapeuticDaysSupply,

    // Therapeutic Interchange
    [Version(VersionType.All)]
    RxChange_TherapeuticTherapy,

    // Therapeutic Interchange
    // Script Clarification
    [Version(VersionType.All)]
    RxChange_TherapeuticScriptClarification,

    // Generic Auth Conversion
    // Brand Name Product Dispensed as Written Requested
    [Version(VersionType.All)]
    RxChange_GenericSwitchBrand,

    // Generic Auth Conversion
    // New Strength Notification
    [Version(VersionType.All)]
    RxChange_GenericNewGeneric,

    // Generic Auth Conversion
    // Brand Name Product No Longer Covered
    [Version(VersionType.All)]
    RxChange_GenericBrandNotCovered,

    // Compliance Authorization
    // Prior Authorization
    [Version(VersionType.All)]
    RxChange_PriorAuthorization,

    // v2017 Only (Re-proposed Conversion Values)
    // Pharmacist to Prescriber RxChange Response
    // Drug Utilization Management Program Resolution/Submission - i.e.
    // DUE Program, 3rd Party DUE Program Requirements
    [Version(VersionType.Script2017)]
    RxChange_DrugUseEvaluation,

    // v2017 Only (Re-proposed Conversion Values)
    // Down - still needs some work from prescriber
    // Using RxChangeRequest would send a RxChangeResponse,
    // but would not use refusal code DN.
    // Send 'Rx Denied' with denial code 'Down'
    [Version(VersionType.Script2017)]
    RxChange_ScriptClarification,

    // v2017 Only (Re-proposed Conversion Values)
    // Down - still needs some work from prescriber
    // Out of Stock Notification
    [Version(VersionType.Script2017)]
    RxChange_OutOfStock,

    // v2017 Only (Re-proposed Conversion Values)
    // Prescriber Authorizations
    // Drug Plan Coverage
    [Version(VersionType.Script2017)]
    RxChange_PrescriberAuthorizations,

    /// <summary>
    /// Members marked VersionType.All apply to every message version, and members marked Script2017
    /// apply only to that version.
    /// </summary>
    [Version(VersionType.All)]
    ErrorMessage,

    [Version(VersionType.All)]
    RxFill_Filled,

    [Version(VersionType.All)]
    RxFill_NotFilled,

    [Version(VersionType.All)]
    RxFill_PartialFill,

    [Version(VersionType.Script2017)]
    RxFill_Transfer,

    [Version(VersionType.All)]
    CancelRxResponse_Approved,

    [Version(VersionType.All)]
    CancelRxResponse_Denied,

    [Version(VersionType.All)]
    Verify,

    [Version(VersionType.Script2017)]
    RxHistoryResponse_Approved,

    [Version(VersionType.Script2017)]
    RxHistoryResponse_ApprovedWithMore,

    [Version(VersionType.Script2017)]
    RxHistoryResponse_ApprovedWithNoMeds,

    [Version(VersionType.Script2017)]
    RxHistoryResponse_Denied,

    [Version(VersionType.Script2017)]
    FollowUp,

    [Version(VersionType.All)]
    StatusVerify
  }
  

  public enum DatePrecision : byte
  {
    /// <summary>
    /// Numbering starts at 1, so a default value of 0 matches no named member.
    /// </summary>
    FullDate = 1,
    MonthYear,
    Year,
    NotSpecified
  }


  // Mirror the HL7 2.5.1 enum for datetime persision that get
  // used in the v2 messages to indicate the precision of
  // the date time. In the v3 messages these correspond to
  // the value of recorded attributes of inside the datetime element.
  // Definitions at http://www.hl7.org/implement/standards/product_brief.cfm?product_id=185
  public enum DateTimePrecision : byte
  {
    /// <summary>
    /// Numbering starts at 1, and the approximate members follow the exact ones in the same order.
    /// </summary>
    CompleteDate = 1,

    MonthAndYear,

    YearOnly,

    DateAndTime,

    Time,

    ApproximateCompleteDate,

    ApproximateMonthAndYear,

    ApproximateYearOnly
  }


  /// <summary>
  /// Enum of DrugSchedules per standard INT, does not include standard INT schedule 1N
  /// </summary>
  public enum DeaClassCode
  {
    /// <summary>
    /// The numeric values line up with the schedule numbers, so Schedule2 is 2. Unscheduled is 0,
    /// which is also the default.
    /// </summary>
    Unscheduled = 0,
    Schedule1,
    Schedule2,
    Schedule3,
    Schedule4,
    Schedule5
  }

  public enum DrugAllergyScreen
  {
    /// <summary>
    /// None is 0, so an unset value means no screening.
    /// </summary>
    None,
    All,
    AllergyOnly,
    AdverseReactionOnly
  }

  public enum DrugDrugSeverity
  {
    /// <summary>
    /// Values rise with severity from 1 to 4, so ordering comparisons follow severity.
    /// </summary>
    Mild = 1,
    Moderate,
    Severe,
    ContraIndicated
  }


  public enum EncryptType
  {
    /// <summary>
    /// Each member is paired with its inverse as the next member, for example Encrypt128 and
    /// Decrypt128, and the Description names where the value is used.
    /// </summary>
    [Description("Unsalted Hash 256bit - Identity Client Secret")]
    UnsaltedHash256 = 0,

    [Description("Hash Password - Identity Legacy User Password")]
    HashPassword,

    [Description("Hash Passphrase - Identity User Passphrase")]
    HashPassphrase,

    [Description("Encrypt 128bit - AppSettings Client Credential")]
    Encrypt128,

    [Description("Decrypt 128bit - AppSettings Client Credential")]
    Decrypt128,

    [Description("Encrypt Aes - AppSettings Database User Credential")]
    EncryptAes,

    [Description("Decrypt Aes - AppSettings Database User Credential")]
    DecryptAes,

    [Description("Compress - Exception Log Details")]
    Compress,

    [Description("Decompress - Exception Log Details")]
    Decompress,

    [Description("Base64 Encode - Authentication Value")]
    Base64Encode,

    [Description("Base64 Decode - Authentication Value")]
    Base64Decode,

    [Description("Encrypt 128bit and Compress - RabbitMq Intake Message")]
    Encrypt128Compress,

    [Description("Decompress and Decrypt 128bit - RabbitMq Intake Message")]
    DecompressDecrypt128
  }


  // Direct port of:
  // - dbo.CMNJsonErrorReferenceType
  // - dbose.ErrorReferenceType
  // - common.UX_A_ErrorReferenceType_Name 
  public enum ErrorType
  {
    /// <summary>
    /// The values must stay the same as the error reference types named above.
    /// </summary>
    Directory = 0,
    Drug,
    Eligibility,
    MedHistory,
    Prescribe,
    Routing,
    LegacyCluster,
    EligibilityBenefits,
    Identity,
    LegacyPublic,
    Formulary,
    PriorAuth
  }


  public enum Gender
  {
    /// <summary>
    /// Numbering starts at 1, so 0 is not a valid gender.
    /// </summary>
    Female = 1,
    Male,
    Unknown
  }


  public enum HostApplication
  {
    /// <summary>
    /// Numbering starts at 1, so 0 is not a valid host application.
    /// </summary>
    Plus = 1,
    SolutionSeries,
    PracticePartner,
    Medisoft,
    Lytec
  }


  /// <summary>
  /// The properties have only setters, so an implementer is filled in through this interface but
  /// cannot be read through it.
  /// </summary>
  public interface ICodingSystem<TCodingSystemName>
  {
    TCodingSystemName Name { set; }
    string Oid { set; }

    string Description { set; }
  }

  public enum PhoneType
  {
    /// <summary>
    /// Numbering starts at 1, so 0 is not a valid phone type.
    /// </summary>
    Telephone = 1,
    Fax,
    Work,
    Cellular,
    Beeper,
    Home,
    Night
  }


  public enum RxNormTermType
  {
    /// <summary>
    /// A name or separable. Semantic Clinical Drug (SCD) Corresponds to the basic drug concept level (ingredient +
    /// strength + dose form), e.g. Blisovi 1/35 (norethindrone 1 MG / ethinyl estradiol 35 mcg oral tablet)
    /// </summary>
    [Code("SCD")]
    SemanticClinicalDrug = 1,

    /// <summary>
    /// A name or separable. Semantic Branded Drug (SBD) Corresponds to the branded drug level, e.g. Blisovi 1/35
    /// (norethindrone 1 MG / ethinyl estradiol 35 mcg oral tablet [Blisovi 1/35])
    /// </summary>
    [Code("SBD")]
    SemanticBrandedDrug,

    /// <summary>
    /// A name or synonym. Generic Pack (GPK) Corresponds to the packaged drug level, e.g. Blisovi 1/35 28 Pack
    /// (Nordette-28 28 Day Pack [norethindrone 1 MG / ethinyl estradiol 35 mcg oral tablet/iron ferrous fumarate 75 mg
    /// oral tablet] )
    /// </summary>
    [Code("GPK")]
    GenericPack,

    /// <summary>
    /// A name or synonym. Branded Pack (BPK) Corresponds to the branded drug package, e.g.
    /// Levlen 28 Pack (Levlen-28 Pack [levonorgestrel 0.15 MG / ethinyl estradiol 30 mcg oral tablet]
    /// </summary>
    [Code("BPK")]
    BrandedPack
  }
}
