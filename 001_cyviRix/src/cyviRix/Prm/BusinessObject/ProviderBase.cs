/*
 * Abstract base for provider rows. It maps the provider's identifiers, prescribing and billing
 * switches, default centers, service site and specialty, and patient message routing onto columns
 * through GetValue and SetValue. Related rows are reached by key column name: single objects
 * through GetRelatedObject, and lists of claim format values, signatures and supervisor links
 * through GetRelatedObjects on ProviderUid. Patient emails and message routing are stored as text
 * and converted on each access. The nested enums and constant classes give coded values and column
 * names as fixed text.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public abstract class ProviderBase : EntityObject
    {
        public Guid ProviderUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public bool AllowProcedureWithoutDiag { get { return GetValue<bool>(); } set { SetValue(value); } }
        public bool AutoAddMedicationReport { get { return GetValue<bool>(); } set { SetValue(value); } }
        /// <summary>
        /// Stored through GetValue as the enum. Default (0) is a separate value from No (1), so an
        /// unset choice is not read as No.
        /// </summary>
        public AutoLinkDxCpts AutoLinkDxCpt { get { return GetValue<AutoLinkDxCpts>(); } set { SetValue(value); } }
        public bool AutoSendLabOrderMsgs { get { return GetValue<bool>(); } set { SetValue(value); } }
        /// <summary>
        /// Nullable form kept beside the bool, so a missing value can be told apart from false.
        /// </summary>
        public bool? AutoSendLabOrderMsgsNull { get { return GetValue<bool?>(); } set { SetValue(value); } }
        public string CTP { get { return GetValue<string>(); } set { SetValue(value); } }
        public bool CanSignRx { get { return GetValue<bool>(); } set { SetValue(value); } }
        /// <summary>
        /// Read-only list of related rows found through their ProviderUid column.
        /// ProviderSignatureProvider and RelProviderSupervisorProvider work the same way.
        /// </summary>
        public IEntityObjectList<ClaimFormatValue> ClaimFormatValueProvider { get { return GetRelatedObjects<ClaimFormatValue>("ProviderUid"); } }
        /// <summary>
        /// ClinicCenter and FinancialCenter are both FinancialCenter rows but follow different key
        /// columns: ClinicCenterUid and FinancialCenterUid.
        /// </summary>
        public FinancialCenter ClinicCenter { get { return GetRelatedObject<FinancialCenter>("ClinicCenterUid"); } set { SetRelatedObject("ClinicCenterUid", value); } }
        public Guid ClinicCenterUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string DEA { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid DefaultReviewerUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string EMCodeReminder { get { return GetValue<string>(); } set { SetValue(value); } }
        public ListServiceSite DefaultServiceSite { get { return GetRelatedObject<ListServiceSite>("DefaultServiceSiteUid"); } set { SetRelatedObject("DefaultServiceSiteUid", value); } }
        public Guid DefaultServiceSiteUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string DrugScreeningCriteria { get { return GetValue<string>(); } set { SetValue(value); } }
        public string ExternalID { get { return GetValue<string>(); } set { SetValue(value); } }
        public FinancialCenter FinancialCenter { get { return GetRelatedObject<FinancialCenter>("FinancialCenterUid"); } set { SetRelatedObject("FinancialCenterUid", value); } }
        public Guid FinancialCenterUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public int HCCDenialResponseConfigurationId { get { return GetValue<int>(); } set { SetValue(value); } }
        /// <summary>
        /// Passes the column name explicitly, so it works on the HCCDenialResponseConfigurationId
        /// column as int?. This lets callers read or store null, which the int property cannot.
        /// </summary>
        public int? HCCDenialResponseConfigurationIdNull { get { return GetValue<int?>("HCCDenialResponseConfigurationId"); } set { SetValue(value, "HCCDenialResponseConfigurationId"); } }
        public bool Inactive { get { return GetValue<bool>(); } set { SetValue(value); } }
        public bool IsFaxPrescribingEnabled { get { return GetValue<bool>(); } set { SetValue(value); } }
        public bool IsLicensedForTelehealth { get { return GetValue<bool>(); } set { SetValue(value); } }
        public bool IsePrescribingEnabled { get { return GetValue<bool>(); } set { SetValue(value); } }
        public Guid KdbConfigurationUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public bool MandatoryCosignature { get { return GetValue<bool>(); } set { SetValue(value); } }
        public string NPI { get { return GetValue<string>(); } set { SetValue(value); } }
        public string Notes { get { return GetValue<string>(); } set { SetValue(value); } }
        public string ParticipantID { get { return GetValue<string>(); } set { SetValue(value); } }
        /// <summary>
        /// No setter, so here the emails are only read from their stored text.
        /// </summary>
        public PatientInternetEmails PatientEmails { get { return PatientInternetEmails.Of(this, GetValue<string>()); } }
        public Person Person { get { return GetRelatedObject<Person>("PersonUid"); } set { SetRelatedObject("PersonUid", value); } }
        public Guid PersonUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string ProviderLicense { get { return GetValue<string>(); } set { SetValue(value); } }
        public IEntityObjectList<ProviderSignature> ProviderSignatureProvider { get { return GetRelatedObjects<ProviderSignature>("ProviderUid"); } }
        public int ROSOrder { get { return GetValue<int>(); } set { SetValue(value); } }
        public IEntityObjectList<RelProviderSupervisor> RelProviderSupervisorProvider { get { return GetRelatedObjects<RelProviderSupervisor>("ProviderUid"); } }
        /// <summary>
        /// Setting null stores null. Any other value is stored as its ToString text, which FromXml
        /// reads back on the next get.
        /// </summary>
        public PatientMessagesToUserGroup RoutePatientMessages { get { return PatientMessagesToUserGroup.FromXml(GetValue<string>()); } set { SetValue(value?.ToString()); } }
        public string SPI { get { return GetValue<string>(); } set { SetValue(value); } }
        public ListSpecialty Specialty { get { return GetRelatedObject<ListSpecialty>("SpecialtyUid"); } set { SetRelatedObject("SpecialtyUid", value); } }
        public Guid SpecialtyUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public int SuperbillStatusID { get { return GetValue<int>(); } set { SetValue(value); } }
        public string UPIN { get { return GetValue<string>(); } set { SetValue(value); } }
        /// <summary>
        /// These UsePracticeSettings flags are only stored. Nothing in this class reads
        /// PracticeSettings to act on them.
        /// </summary>
        public bool UsePracticeSettingsBillingAddress { get { return GetValue<bool>(); } set { SetValue(value); } }
        public bool UsePracticeSettingsMaintenaceDrugCls { get { return GetValue<bool>(); } set { SetValue(value); } }
        public bool UsePracticeSettingsPatientEmails { get { return GetValue<bool>(); } set { SetValue(value); } }
        public bool ValidateBillingTime { get { return GetValue<bool>(); } set { SetValue(value); } }
        /// <summary>
        /// The numbers are what the AutoLinkDxCpt column holds, so renumbering them would change
        /// the meaning of stored rows.
        /// </summary>
        public enum AutoLinkDxCpts { Default = 0, No = 1, Yes = 2 }
        /// <summary>
        /// The PersonUid column name appears both here and in DatabaseMetaData, with the same text.
        /// </summary>
        public static class ColumnNames { public const string PersonUid = "PersonUid"; }
        public static class DatabaseMetaData { public const string CTP = "CTP"; public const string DEA = "DEA"; public const string NPI = "NPI"; public const string ParticipantID = "ParticipantID"; public const string PersonUid = "PersonUid"; public const string UPIN = "UPIN"; }
        /// <summary>
        /// PMEMR is 3, which equals PM (1) plus EMR (2). ProviderLicense itself is a string, so
        /// that property does not apply this enum.
        /// </summary>
        public enum ProviderLicenses { None = 0, PM = 1, EMR = 2, PMEMR = 3 }
        /// <summary>
        /// No property in this class uses these role numbers.
        /// </summary>
        public enum ProviderRoleIDs { OtherProvider = 0, Physician = 1, Test = 2 }
    }
}
