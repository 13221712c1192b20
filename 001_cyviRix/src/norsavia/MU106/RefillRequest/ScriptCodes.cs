/*
 * Holds the enumerations used by the serialized refill-request types, all placed in the SCRIPT XML
 * namespace. No member carries an XmlEnum attribute, so XmlSerializer writes and reads each member
 * by its identifier. Renaming a member changes the XML text it maps to and stops documents that
 * use the old text from being read. The choice enums are marked IncludeInSchema = false, which
 * keeps them out of any schema exported from these types.
 */
namespace norsavia.MU106.RefillRequest
{
    using System;
    using System.Xml.Serialization;

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://www.ncpdp.org/schema/SCRIPT")]
    public enum DrugCodedTypeDEASchedule
    {
        /// <summary>
        /// Each identifier is the XML text itself, so it must stay exactly as spelled.
        /// </summary>
        C38046,
        C48672,
        C48675,
        C48676,
        C48677,
        C48679,
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://www.ncpdp.org/schema/SCRIPT", IncludeInSchema = false)]
    public enum ItemChoiceType
    {
        Date,
        DateTime,
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://www.ncpdp.org/schema/SCRIPT", IncludeInSchema = false)]
    public enum ItemChoiceType1
    {
        /// <summary>
        /// This list and the two below have the same 25 members in the same order, so their
        /// numbering matches, from BINLocationNumber at 0 to UPIN at 24. They are still separate
        /// types, so passing one where another is expected needs a cast, and the numbers line up
        /// only while the three orders stay identical.
        /// </summary>
        BINLocationNumber,
        Commercial,
        DEANumber,
        DentistLicenseNumber,
        FacilityID,
        FileID,
        HIN,
        IndividualPolicyNumber,
        MedicaidNumber,
        MedicalRecordIdentificationNumberEHR,
        MedicareNumber,
        MutuallyDefined,
        NAICCode,
        NCPDPID,
        NPI,
        PPONumber,
        PatientAccountNumber,
        PayerID,
        PriorAuthorization,
        ProcessorIdentificationNumber,
        PromotionNumber,
        SecondaryCoverage,
        SocialSecurity,
        StateLicenseNumber,
        UPIN,
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://www.ncpdp.org/schema/SCRIPT", IncludeInSchema = false)]
    public enum ItemsChoiceType
    {
        BINLocationNumber,
        Commercial,
        DEANumber,
        DentistLicenseNumber,
        FacilityID,
        FileID,
        HIN,
        IndividualPolicyNumber,
        MedicaidNumber,
        MedicalRecordIdentificationNumberEHR,
        MedicareNumber,
        MutuallyDefined,
        NAICCode,
        NCPDPID,
        NPI,
        PPONumber,
        PatientAccountNumber,
        PayerID,
        PriorAuthorization,
        ProcessorIdentificationNumber,
        PromotionNumber,
        SecondaryCoverage,
        SocialSecurity,
        StateLicenseNumber,
        UPIN,
    }

    /// <remarks/>
    [Serializable]
    [XmlType(Namespace = "http://www.ncpdp.org/schema/SCRIPT", IncludeInSchema = false)]
    public enum ItemsChoiceType1
    {
        BINLocationNumber,
        Commercial,
        DEANumber,
        DentistLicenseNumber,
        FacilityID,
        FileID,
        HIN,
        IndividualPolicyNumber,
        MedicaidNumber,
        MedicalRecordIdentificationNumberEHR,
        MedicareNumber,
        MutuallyDefined,
        NAICCode,
        NCPDPID,
        NPI,
        PPONumber,
        PatientAccountNumber,
        PayerID,
        PriorAuthorization,
        ProcessorIdentificationNumber,
        PromotionNumber,
        SecondaryCoverage,
        SocialSecurity,
        StateLicenseNumber,
        UPIN,
    }
}
