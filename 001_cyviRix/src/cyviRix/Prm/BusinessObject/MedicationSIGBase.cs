/*
 * Holds, as an abstract base, the columns and relations shared by medication SIG entities, so
 * concrete subclasses inherit one set of properties. Most values are plain column reads and
 * writes. Drug-database ints come in pairs with nullable twins that name the same column, and each
 * related row (visit, pharmacy, provider, category and others) appears both as an object and as
 * its Guid key. Child rows such as SIGDetail and the Rel link tables are found through
 * MedicationSIGUid. Consent info is parsed from a stored string, and the constant classes at the
 * end give column names as strings.
 */
using System;
using System.Linq;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    /// <summary>
    /// Abstract, so only subclasses are instantiated. Every child list below is found by matching
    /// MedicationSIGUid to this row's key.
    /// </summary>
    public abstract class MedicationSIGBase : EntityObject
    {
        public Guid MedicationSIGUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        /// <summary>
        /// Nullable, unlike CreatedDateTime and LastModifiedDate, so it may be unset.
        /// IsAdministered is stored separately, and nothing here keeps the two in step.
        /// </summary>
        public DateTime? AdministeredDateTime { get { return GetValue<DateTime?>(); } set { SetValue(value); } }
        /// <summary>
        /// Uses the same filter as SIGDetailMedicationSIG further down: both return the SIGDetail
        /// rows whose MedicationSIGUid equals this key.
        /// </summary>
        public IEntityObjectList<SIGDetail> AllSIGDetail { get { return GetRelatedObjects<SIGDetail>("MedicationSIGUid"); } }
        public string AuthorCode { get { return GetValue<string>(); } set { SetValue(value); } }
        public bool BrandMedicallyNecessary { get { return GetValue<bool>(); } set { SetValue(value); } }
        public string ControlledScheduleTag { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid CreatedBy { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public DateTime CreatedDateTime { get { return GetValue<DateTime>(); } set { SetValue(value); } }
        /// <summary>
        /// DetailDurationNull near the end names this same column as int?, for callers that must
        /// tell an unset duration from a stored number.
        /// </summary>
        public int DetailDuration { get { return GetValue<int>(); } set { SetValue(value); } }
        public string DetailFillInstructions { get { return GetValue<string>(); } set { SetValue(value); } }
        public string DetailPatientInstructions { get { return GetValue<string>(); } set { SetValue(value); } }
        public string DetailQuantity { get { return GetValue<string>(); } set { SetValue(value); } }
        /// <summary>
        /// DiscontinueReason further down is the related ListMisc row on this same key.
        /// </summary>
        public Guid DiscontinueReasonUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public DateTime DiscontinueRecordDate { get { return GetValue<DateTime>(); } set { SetValue(value); } }
        public bool DispenseAsWritten { get { return GetValue<bool>(); } set { SetValue(value); } }
        public string DrugName { get { return GetValue<string>(); } set { SetValue(value); } }
        public string DrugScreeningResult { get { return GetValue<string>(); } set { SetValue(value); } }
        public string DrugWaste { get { return GetValue<string>(); } set { SetValue(value); } }
        /// <summary>
        /// Stored as a string, like WrittenDate, while the other dates on this class are typed
        /// DateTime, DateTime? or NeoDate.
        /// </summary>
        public string EarliestFillDate { get { return GetValue<string>(); } set { SetValue(value); } }
        public DateTime? ExpirationDate { get { return GetValue<DateTime?>(); } set { SetValue(value); } }
        public int FDB_CLASSID { get { return GetValue<int>(); } set { SetValue(value); } }
        /// <summary>
        /// FDB_GCN_SEQNONull reads and writes this same column as int?, because it passes the name
        /// explicitly. The same pairing holds for FDB_RMID, RefillQuantity and DetailDuration.
        /// </summary>
        public int FDB_GCN_SEQNO { get { return GetValue<int>(); } set { SetValue(value); } }
        public int? FDB_GCN_SEQNONull { get { return GetValue<int?>("FDB_GCN_SEQNO"); } set { SetValue(value, "FDB_GCN_SEQNO"); } }
        public int FDB_HIC_SEQN { get { return GetValue<int>(); } set { SetValue(value); } }
        public int FDB_MEDID { get { return GetValue<int>(); } set { SetValue(value); } }
        public int FDB_MNID { get { return GetValue<int>(); } set { SetValue(value); } }
        public int FDB_RMID { get { return GetValue<int>(); } set { SetValue(value); } }
        public int? FDB_RMIDNull { get { return GetValue<int?>("FDB_RMID"); } set { SetValue(value, "FDB_RMID"); } }
        public string FederalDEAClassCode { get { return GetValue<string>(); } set { SetValue(value); } }
        /// <summary>The first visit medication of the SIG, null when it has none.</summary>
        public RelVisitMedication FirstRelVisitMedication { get { return Row == null ? null : RelVisitMedicationMedicationSIG.FirstOrDefault(); } }
        public string FullTextSIG { get { return GetValue<string>(); } set { SetValue(value); } }
        public string HxProvider { get { return GetValue<string>(); } set { SetValue(value); } }
        public string HxSource { get { return GetValue<string>(); } set { SetValue(value); } }
        public string Initials { get { return GetValue<string>(); } set { SetValue(value); } }
        public bool IsAdministered { get { return GetValue<bool>(); } set { SetValue(value); } }
        /// <summary>
        /// A stored flag. Nothing here derives it from FederalDEAClassCode, ControlledScheduleTag
        /// or ScheduleEPCS, so each one is set on its own.
        /// </summary>
        public bool IsControlledDrug { get { return GetValue<bool>(); } set { SetValue(value); } }
        public bool IsHazardousDrug { get { return GetValue<bool>(); } set { SetValue(value); } }
        public bool IsHighRiskDrug { get { return GetValue<bool>(); } set { SetValue(value); } }
        public bool IsMaintenanceDrug { get { return GetValue<bool>(); } set { SetValue(value); } }
        public bool IsPRN { get { return GetValue<bool>(); } set { SetValue(value); } }
        public bool IsRefill { get { return GetValue<bool>(); } set { SetValue(value); } }
        public bool IsRevised { get { return GetValue<bool>(); } set { SetValue(value); } }
        public bool IsSampleGiven { get { return GetValue<bool>(); } set { SetValue(value); } }
        public bool IsSupply { get { return GetValue<bool>(); } set { SetValue(value); } }
        public DateTime LastModifiedDate { get { return GetValue<DateTime>(); } set { SetValue(value); } }
        /// <summary>
        /// A bare Guid with no related property. It is separate from SIGQuantityUnitOfMeasureUid,
        /// which backs the SIGQuantityUnitOfMeasure relation.
        /// </summary>
        public Guid LookupSIGQuantityUnitOfMeasure { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string LotNumber { get { return GetValue<string>(); } set { SetValue(value); } }
        public ListMedicationCategory MedicationCategory { get { return GetRelatedObject<ListMedicationCategory>("MedicationCategoryUid"); } set { SetRelatedObject("MedicationCategoryUid", value); } }
        public Guid MedicationCategoryUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        /// <summary>
        /// Read-only. Each get builds the value anew through MessageDataXml.Of from the stored
        /// string and this entity, and no setter is declared here.
        /// </summary>
        public MedicationConsentInfo MedicationConsentInfo { get { return MessageDataXml.Of<MedicationConsentInfo>(this, GetValue<string>()); } }
        public ListMedicationFundingSource MedicationFundingSource { get { return GetRelatedObject<ListMedicationFundingSource>("MedicationFundingSourceUid"); } set { SetRelatedObject("MedicationFundingSourceUid", value); } }
        public Guid MedicationFundingSourceUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public ListMedicationMfr MedicationMfr { get { return GetRelatedObject<ListMedicationMfr>("MedicationMfrUid"); } set { SetRelatedObject("MedicationMfrUid", value); } }
        public Guid MedicationMfrUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public ListMedicationPRNReason MedicationPRNReason { get { return GetRelatedObject<ListMedicationPRNReason>("MedicationPRNReasonUid"); } set { SetRelatedObject("MedicationPRNReasonUid", value); } }
        public Guid MedicationPRNReasonUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public ListMedicationSite MedicationSite { get { return GetRelatedObject<ListMedicationSite>("MedicationSiteUid"); } set { SetRelatedObject("MedicationSiteUid", value); } }
        public Guid MedicationSiteUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string NDC { get { return GetValue<string>(); } set { SetValue(value); } }
        public string Name { get { return GetValue<string>(); } set { SetValue(value); } }
        /// <summary>
        /// A NeoDate, while OverallStopDate is a DateTime, so start and stop values are not of the
        /// same type.
        /// </summary>
        public NeoDate OverallStartDate { get { return GetValue<NeoDate>(); } set { SetValue(value); } }
        public DateTime OverallStopDate { get { return GetValue<DateTime>(); } set { SetValue(value); } }
        /// <summary>
        /// Links to the eligibility row. DatabaseMetaData also lists this key column by name.
        /// </summary>
        public PatienteRxEligibility PatienteRxEligibility { get { return GetRelatedObject<PatienteRxEligibility>("PatienteRxEligibilityUid"); } set { SetRelatedObject("PatienteRxEligibilityUid", value); } }
        public Guid PatienteRxEligibilityUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        /// <summary>
        /// Points to a ListPharmacy, the practice-level pharmacy row, not to a MasterPharmacy.
        /// </summary>
        public ListPharmacy Pharmacy { get { return GetRelatedObject<ListPharmacy>("PharmacyUid"); } set { SetRelatedObject("PharmacyUid", value); } }
        public Guid PharmacyUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string PotencyUnitCode { get { return GetValue<string>(); } set { SetValue(value); } }
        public string PotencyUnitCodeDescription { get { return GetValue<string>(); } set { SetValue(value); } }
        public ListProcedure Procedure { get { return GetRelatedObject<ListProcedure>("ProcedureUid"); } set { SetRelatedObject("ProcedureUid", value); } }
        public Guid ProcedureUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        /// <summary>
        /// Provider and ProviderUid share the ProviderUid key. ProviderDirectory is a second link
        /// with its own key.
        /// </summary>
        public Provider Provider { get { return GetRelatedObject<Provider>("ProviderUid"); } set { SetRelatedObject("ProviderUid", value); } }
        public ProviderDirectory ProviderDirectory { get { return GetRelatedObject<ProviderDirectory>("ProviderDirectoryUid"); } set { SetRelatedObject("ProviderDirectoryUid", value); } }
        public Guid ProviderDirectoryUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid ProviderUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string RXNORMCode { get { return GetValue<string>(); } set { SetValue(value); } }
        public string RXNORMQualifier { get { return GetValue<string>(); } set { SetValue(value); } }
        public string ReasonForOverrideScreening { get { return GetValue<string>(); } set { SetValue(value); } }
        /// <summary>
        /// A short, so refill counts run at most to 32767. RefillQuantityNull names the same column
        /// as short? so that an unset count can be told apart.
        /// </summary>
        public short RefillQuantity { get { return GetValue<short>(); } set { SetValue(value); } }
        public short? RefillQuantityNull { get { return GetValue<short?>("RefillQuantity"); } set { SetValue(value, "RefillQuantity"); } }
        public IEntityObjectList<RelMedicationDiagnosis> RelMedicationDiagnosisMedicationSIG { get { return GetRelatedObjects<RelMedicationDiagnosis>("MedicationSIGUid"); } }
        public IEntityObjectList<RelMedicationProblem> RelMedicationProblemMedicationSIG { get { return GetRelatedObjects<RelMedicationProblem>("MedicationSIGUid"); } }
        public IEntityObjectList<RelPatientMedication> RelPatientMedicationMedicationSIG { get { return GetRelatedObjects<RelPatientMedication>("MedicationSIGUid"); } }
        /// <summary>
        /// FirstRelVisitMedication takes the first row of this list, and returns null without
        /// touching the list when Row is null.
        /// </summary>
        public IEntityObjectList<RelVisitMedication> RelVisitMedicationMedicationSIG { get { return GetRelatedObjects<RelVisitMedication>("MedicationSIGUid"); } }
        public string Route { get { return GetValue<string>(); } set { SetValue(value); } }
        /// <summary>
        /// Same type and same key as AllSIGDetail, so both return the same rows.
        /// </summary>
        public IEntityObjectList<SIGDetail> SIGDetailMedicationSIG { get { return GetRelatedObjects<SIGDetail>("MedicationSIGUid"); } }
        public ListSIGQuantityUnitOfMeasure SIGQuantityUnitOfMeasure { get { return GetRelatedObject<ListSIGQuantityUnitOfMeasure>("SIGQuantityUnitOfMeasureUid"); } set { SetRelatedObject("SIGQuantityUnitOfMeasureUid", value); } }
        public Guid SIGQuantityUnitOfMeasureUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string ScheduleEPCS { get { return GetValue<string>(); } set { SetValue(value); } }
        public string Strength { get { return GetValue<string>(); } set { SetValue(value); } }
        public string StrengthUnits { get { return GetValue<string>(); } set { SetValue(value); } }
        /// <summary>
        /// No related-object property uses this key. Only SupervisingProviderUid has one,
        /// SupervisingProvider below.
        /// </summary>
        public Guid SupervisingProviderDirectoryUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid SupervisingProviderUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Provider SupervisingProvider { get { return GetRelatedObject<Provider>("SupervisingProviderUid"); } set { SetRelatedObject("SupervisingProviderUid", value); } }
        /// <summary>
        /// Plain string columns on the SIG itself. These getters never read them from the
        /// SupervisingProvider row.
        /// </summary>
        public string SupervisingProviderDEA { get { return GetValue<string>(); } set { SetValue(value); } }
        public string SupervisingProviderNPI { get { return GetValue<string>(); } set { SetValue(value); } }
        public Visit Visit { get { return GetRelatedObject<Visit>("VisitUid"); } set { SetRelatedObject("VisitUid", value); } }
        public Guid VisitUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string WrittenDate { get { return GetValue<string>(); } set { SetValue(value); } }
        /// <summary>
        /// Column-name strings equal to their identifiers. Several of them, such as CancelledDate,
        /// CreatedDate, PRNReason and RouteSnomedConceptID, match no property on this class.
        /// </summary>
        public static class DatabaseMetaData { public const string AuthorCode = "AuthorCode"; public const string BrandMedicallyNecessary = "BrandMedicallyNecessary"; public const string CancelledDate = "CancelledDate"; public const string ControlledScheduleTag = "ControlledScheduleTag"; public const string CreatedDate = "CreatedDate"; public const string DispenseAsWritten = "DispenseAsWritten"; public const string EarliestFillDate = "EarliestFillDate"; public const string FDB_GCN_SEQNO = "FDB_GCN_SEQNO"; public const string FDB_MEDID = "FDB_MEDID"; public const string IsSupply = "IsSupply"; public const string MedicationSIGUid = "MedicationSIGUid"; public const string NDC = "NDC"; public const string PRNReason = "PRNReason"; public const string PRNSnomedConceptID = "PRNSnomedConceptID"; public const string PatienteRxEligibilityUid = "PatienteRxEligibilityUid"; public const string PotencyUnitCode = "PotencyUnitCode"; public const string RXNORMCode = "RXNORMCode"; public const string RXNORMQualifier = "RXNORMQualifier"; public const string RefillQuantity = "RefillQuantity"; public const string Route = "Route"; public const string RouteSnomedConceptID = "RouteSnomedConceptID"; public const string SIGQuantityUnitOfMeasure = "SIGQuantityUnitOfMeasure"; public const string Strength = "Strength"; public const string StrengthUnits = "StrengthUnits"; public const string SupervisingProviderDEA = "SupervisingProviderDEA"; public const string SupervisingProviderDirectoryUid = "SupervisingProviderDirectoryUid"; public const string SupervisingProviderNPI = "SupervisingProviderNPI"; public const string SupervisingProviderUid = "SupervisingProviderUid"; public const string WrittenDate = "WrittenDate"; }
        /// <summary>
        /// Reads the same DetailDuration column as the int property, but as int?.
        /// </summary>
        public int? DetailDurationNull { get { return GetValue<int?>("DetailDuration"); } set { SetValue(value, "DetailDuration"); } }
        /// <summary>
        /// Gives the ListMisc row for DiscontinueReasonUid; the raw key is the Guid property near
        /// the top.
        /// </summary>
        public ListMisc DiscontinueReason { get { return GetRelatedObject<ListMisc>("DiscontinueReasonUid"); } set { SetRelatedObject("DiscontinueReasonUid", value); } }
        /// <summary>
        /// Holds only the Name column string, which NameKey below repeats.
        /// </summary>
        public static class MetaData { public const string Name = "Name"; }
        /// <summary>
        /// Each Key constant's value is a property's column name. For example, FDB_GCN_SEQNOKey
        /// holds the same text that FDB_GCN_SEQNONull passes to GetValue and SetValue.
        /// </summary>
        public const string DrugNameKey = "DrugName";
        public const string FDB_CLASSIDKey = "FDB_CLASSID";
        public const string FDB_GCN_SEQNOKey = "FDB_GCN_SEQNO";
        public const string FDB_HIC_SEQNKey = "FDB_HIC_SEQN";
        public const string FDB_MEDIDKey = "FDB_MEDID";
        public const string FDB_MNIDKey = "FDB_MNID";
        public const string FDB_RMIDKey = "FDB_RMID";
        public const string FederalDEAClassCodeKey = "FederalDEAClassCode";
        public const string FullTextSIGKey = "FullTextSIG";
        public const string IsHighRiskDrugKey = "IsHighRiskDrug";
        public const string IsMaintenanceDrugKey = "IsMaintenanceDrug";
        public const string NDCKey = "NDC";
        public const string NameKey = "Name";
        public const string RXNORMCodeKey = "RXNORMCode";
        public const string RXNORMQualifierKey = "RXNORMQualifier";
        public const string RouteKey = "Route";
        public const string StrengthKey = "Strength";
        public const string StrengthUnitsKey = "StrengthUnits";
    }
}
