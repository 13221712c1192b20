/*
 * Abstract base for a provider's directory entry. It holds names, clinic, identifier and license
 * numbers, switches for each prescription transaction type, service levels and specialty codes, an
 * address and up to eight phones. Every property maps to a column through GetValue and SetValue.
 * The address and phones are kept as text and converted with their Of and XmlOf helpers on each
 * access, and the provider is looked up through the ProviderUid column. Nothing here checks
 * formats or keeps related values in step, and DatabaseMetaData gives the table and column names
 * as constant strings.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public abstract class ProviderDirectoryBase : EntityObject
    {
        public Guid ProviderDirectoryUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string AccountID { get { return GetValue<string>(); } set { SetValue(value); } }
        /// <summary>
        /// Start and end times are strings, so their format is up to the callers; this class
        /// neither parses nor compares them.
        /// </summary>
        public string ActiveEndTime { get { return GetValue<string>(); } set { SetValue(value); } }
        public string ActiveStartTime { get { return GetValue<string>(); } set { SetValue(value); } }
        /// <summary>
        /// The whole address is one text value. Address.Of builds the object from it on read, and
        /// Address.XmlOf makes the text on write.
        /// </summary>
        public Address Address { get { return Address.Of(this, GetValue<string>()); } set { SetValue(Address.XmlOf(value)); } }
        public string BackupPortalID { get { return GetValue<string>(); } set { SetValue(value); } }
        public string CertificateToPrescribe { get { return GetValue<string>(); } set { SetValue(value); } }
        public string ClinicName { get { return GetValue<string>(); } set { SetValue(value); } }
        /// <summary>
        /// ClinicName and ClinicNameWithNoDefault are separate stored values, and neither is
        /// derived from the other here.
        /// </summary>
        public string ClinicNameWithNoDefault { get { return GetValue<string>(); } set { SetValue(value); } }
        public string DEAAuthorizingName { get { return GetValue<string>(); } set { SetValue(value); } }
        public string DEANumber { get { return GetValue<string>(); } set { SetValue(value); } }
        public string Data2000WaiverID { get { return GetValue<string>(); } set { SetValue(value); } }
        /// <summary>
        /// Unlike HCCDenialResponseConfigurationIdNull in ProviderBase, the string Null form below
        /// passes no column name to GetValue.
        /// </summary>
        public int DefaultLocationServiceLevel { get { return GetValue<int>(); } set { SetValue(value); } }
        public string DefaultLocationServiceLevelNull { get { return GetValue<string>(); } set { SetValue(value); } }
        public string DentistLicenseNumber { get { return GetValue<string>(); } set { SetValue(value); } }
        /// <summary>
        /// DirectAddress and Email are plain strings and are not converted the way Address is.
        /// </summary>
        public string DirectAddress { get { return GetValue<string>(); } set { SetValue(value); } }
        public string Email { get { return GetValue<string>(); } set { SetValue(value); } }
        public string FaxPortalName { get { return GetValue<string>(); } set { SetValue(value); } }
        public string FileID { get { return GetValue<string>(); } set { SetValue(value); } }
        public string FirstName { get { return GetValue<string>(); } set { SetValue(value); } }
        public string HIN { get { return GetValue<string>(); } set { SetValue(value); } }
        public string InStoreNCPDPID { get { return GetValue<string>(); } set { SetValue(value); } }
        /// <summary>
        /// Inactive is only stored; no property here filters on it.
        /// </summary>
        public bool Inactive { get { return GetValue<bool>(); } set { SetValue(value); } }
        /// <summary>
        /// The six Is...Enabled switches are independent bools, and nothing here ties one to
        /// another.
        /// </summary>
        public bool IsCancelRxEnabled { get { return GetValue<bool>(); } set { SetValue(value); } }
        public bool IsChangeRxEnabled { get { return GetValue<bool>(); } set { SetValue(value); } }
        public bool IsEPAEnabled { get { return GetValue<bool>(); } set { SetValue(value); } }
        public bool IsEPCSEnabled { get { return GetValue<bool>(); } set { SetValue(value); } }
        public bool IsNewRxEnabled { get { return GetValue<bool>(); } set { SetValue(value); } }
        public bool IsRefillRxEnabled { get { return GetValue<bool>(); } set { SetValue(value); } }
        /// <summary>
        /// Name parts are kept as separate strings; no full name is built here.
        /// </summary>
        public string LastName { get { return GetValue<string>(); } set { SetValue(value); } }
        public string MedicaidNumber { get { return GetValue<string>(); } set { SetValue(value); } }
        public string MedicareNumber { get { return GetValue<string>(); } set { SetValue(value); } }
        public string MiddleName { get { return GetValue<string>(); } set { SetValue(value); } }
        public string MutuallyDefined { get { return GetValue<string>(); } set { SetValue(value); } }
        /// <summary>
        /// Identifier strings such as NPI, SPI, UPIN and the license numbers are stored as given,
        /// with no format or length check here.
        /// </summary>
        public string NPI { get { return GetValue<string>(); } set { SetValue(value); } }
        public string OrganizationID { get { return GetValue<string>(); } set { SetValue(value); } }
        public string PPONumber { get { return GetValue<string>(); } set { SetValue(value); } }
        /// <summary>
        /// A plain Uid value with no related-object lookup, unlike Provider.
        /// </summary>
        public Guid PharmacyClearinghouseUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        /// <summary>
        /// Phone1 to Phone8 each hold one phone as text in their own column. Phone.Of builds the
        /// phone on read, and Phone.XmlOf writes it.
        /// </summary>
        public Phone Phone1 { get { return Phone.Of(this, GetValue<string>()); } set { SetValue(Phone.XmlOf(value)); } }
        public Phone Phone2 { get { return Phone.Of(this, GetValue<string>()); } set { SetValue(Phone.XmlOf(value)); } }
        public Phone Phone3 { get { return Phone.Of(this, GetValue<string>()); } set { SetValue(Phone.XmlOf(value)); } }
        public Phone Phone4 { get { return Phone.Of(this, GetValue<string>()); } set { SetValue(Phone.XmlOf(value)); } }
        public Phone Phone5 { get { return Phone.Of(this, GetValue<string>()); } set { SetValue(Phone.XmlOf(value)); } }
        public Phone Phone6 { get { return Phone.Of(this, GetValue<string>()); } set { SetValue(Phone.XmlOf(value)); } }
        public Phone Phone7 { get { return Phone.Of(this, GetValue<string>()); } set { SetValue(Phone.XmlOf(value)); } }
        public Phone Phone8 { get { return Phone.Of(this, GetValue<string>()); } set { SetValue(Phone.XmlOf(value)); } }
        public string PortalID { get { return GetValue<string>(); } set { SetValue(value); } }
        public string Prefix { get { return GetValue<string>(); } set { SetValue(value); } }
        public string PriorAuthorization { get { return GetValue<string>(); } set { SetValue(value); } }
        /// <summary>
        /// Found through the column named ProviderUid; the ProviderUid property beside it exposes a
        /// Guid.
        /// </summary>
        public Provider Provider { get { return GetRelatedObject<Provider>("ProviderUid"); } set { SetRelatedObject("ProviderUid", value); } }
        public Guid ProviderUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string REMSHealthcareProviderEnrollmentID { get { return GetValue<string>(); } set { SetValue(value); } }
        public string SPI { get { return GetValue<string>(); } set { SetValue(value); } }
        /// <summary>
        /// ServiceLevel, ServiceLevelList and ServiceLevelXmlString are three separate stored
        /// values, and this class converts none of them into another.
        /// </summary>
        public int ServiceLevel { get { return GetValue<int>(); } set { SetValue(value); } }
        public string ServiceLevelList { get { return GetValue<string>(); } set { SetValue(value); } }
        public string ServiceLevelXmlString { get { return GetValue<string>(); } set { SetValue(value); } }
        /// <summary>
        /// Both the dashed and the stripped forms are stored. Nothing here strips dashes, so each
        /// holds whatever was last assigned to it.
        /// </summary>
        public string SocialSecurity { get { return GetValue<string>(); } set { SetValue(value); } }
        public string SocialSecurityStripDashes { get { return GetValue<string>(); } set { SetValue(value); } }
        /// <summary>
        /// The specialty's code, ID and qualifier are separate strings, and the type list and its
        /// XML string are stored apart as well.
        /// </summary>
        public string SpecialtyCode { get { return GetValue<string>(); } set { SetValue(value); } }
        public string SpecialtyID { get { return GetValue<string>(); } set { SetValue(value); } }
        public string SpecialtyQualifier { get { return GetValue<string>(); } set { SetValue(value); } }
        public string SpecialtyTypeList { get { return GetValue<string>(); } set { SetValue(value); } }
        public string SpecialtyTypeXmlString { get { return GetValue<string>(); } set { SetValue(value); } }
        public string StateControlSubstanceNumber { get { return GetValue<string>(); } set { SetValue(value); } }
        public string StateLicenseNumber { get { return GetValue<string>(); } set { SetValue(value); } }
        public string Suffix { get { return GetValue<string>(); } set { SetValue(value); } }
        /// <summary>
        /// A string rather than a bool, so any text may be stored.
        /// </summary>
        public string Testflag { get { return GetValue<string>(); } set { SetValue(value); } }
        public string UPIN { get { return GetValue<string>(); } set { SetValue(value); } }
        /// <summary>
        /// Besides the mapped columns, these constants list Address1, Address2, City, State, Zip
        /// and Country. None of the constants is referenced by the properties above, which read
        /// their columns through GetValue.
        /// </summary>
        public static class DatabaseMetaData { public const string ActiveEndTime = "ActiveEndTime"; public const string ActiveStartTime = "ActiveStartTime"; public const string Address1 = "Address1"; public const string Address2 = "Address2"; public const string CertificateToPrescribe = "CertificateToPrescribe"; public const string City = "City"; public const string ClinicName = "ClinicName"; public const string Country = "Country"; public const string DEAAuthorizingName = "DEAAuthorizingName"; public const string DEANumber = "DEANumber"; public const string Data2000WaiverID = "Data2000WaiverID"; public const string DbTableName = "ProviderDirectory"; public const string DefaultLocationServiceLevel = "DefaultLocationServiceLevel"; public const string DentistLicenseNumber = "DentistLicenseNumber"; public const string DirectAddress = "DirectAddress"; public const string Email = "Email"; public const string FileID = "FileID"; public const string FirstName = "FirstName"; public const string HIN = "HIN"; public const string InStoreNCPDPID = "InStoreNCPDPID"; public const string LastName = "LastName"; public const string MedicaidNumber = "MedicaidNumber"; public const string MedicareNumber = "MedicareNumber"; public const string MiddleName = "MiddleName"; public const string MutuallyDefined = "MutuallyDefined"; public const string NPI = "NPI"; public const string OrganizationID = "OrganizationID"; public const string PPONumber = "PPONumber"; public const string Prefix = "Prefix"; public const string PriorAuthorization = "PriorAuthorization"; public const string ProviderDirectoryUid = "ProviderDirectoryUid"; public const string REMSHealthcareProviderEnrollmentID = "REMSHealthcareProviderEnrollmentID"; public const string SPI = "SPI"; public const string ServiceLevel = "ServiceLevel"; public const string SocialSecurity = "SocialSecurity"; public const string SpecialtyCode = "SpecialtyCode"; public const string SpecialtyID = "SpecialtyID"; public const string SpecialtyQualifier = "SpecialtyQualifier"; public const string State = "State"; public const string StateControlSubstanceNumber = "StateControlSubstanceNumber"; public const string StateLicenseNumber = "StateLicenseNumber"; public const string Suffix = "Suffix"; public const string UPIN = "UPIN"; public const string Zip = "Zip"; }
    }
}
