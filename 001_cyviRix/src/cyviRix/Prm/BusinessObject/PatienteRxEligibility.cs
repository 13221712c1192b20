/*
 * Holds one eligibility result for a patient: cardholder name and address, plan, group and payor
 * identifiers, coverage and formulary keys, effective and expiration dates, and pharmacy and
 * mail-order flags. Every property maps to one named stored value on the entity base. State is the
 * one related object, resolved as a ListState through the StateUid key. DatabaseMetaData lists
 * column names and the table name as strings, while MetaData holds three more names, two of which
 * DatabaseMetaData lacks. The factory only binds ObjectFactory<PatienteRxEligibility> to an
 * ObjectContext.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class PatienteRxEligibility : EntityObject
    {
        public Guid PatienteRxEligibilityUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string Address1 { get { return GetValue<string>(); } set { SetValue(value); } }
        public string Address2 { get { return GetValue<string>(); } set { SetValue(value); } }
        public string Bin { get { return GetValue<string>(); } set { SetValue(value); } }
        public string CardholderID { get { return GetValue<string>(); } set { SetValue(value); } }
        public string CardholderName { get { return GetValue<string>(); } set { SetValue(value); } }
        public string City { get { return GetValue<string>(); } set { SetValue(value); } }
        /// <summary>
        /// Kept as a single string; this class does not parse it, so any structure inside is left
        /// to whoever reads it.
        /// </summary>
        public string CoverageXML { get { return GetValue<string>(); } set { SetValue(value); } }
        /// <summary>
        /// EffectiveDate, EligibilityDate and ExpirationDate are non-nullable DateTime values with
        /// no nullable twin, unlike LastDownloadedDateTime below.
        /// </summary>
        public DateTime EffectiveDate { get { return GetValue<DateTime>(); } set { SetValue(value); } }
        public DateTime EligibilityDate { get { return GetValue<DateTime>(); } set { SetValue(value); } }
        public DateTime ExpirationDate { get { return GetValue<DateTime>(); } set { SetValue(value); } }
        public string FirstName { get { return GetValue<string>(); } set { SetValue(value); } }
        /// <summary>
        /// A plain Guid; this class offers no accessor that turns it into an object.
        /// </summary>
        public Guid FormularyCoverageOrgUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string GroupID { get { return GetValue<string>(); } set { SetValue(value); } }
        public string GroupName { get { return GetValue<string>(); } set { SetValue(value); } }
        public string HealthPlanID { get { return GetValue<string>(); } set { SetValue(value); } }
        public string HealthPlanName { get { return GetValue<string>(); } set { SetValue(value); } }
        public bool Inactive { get { return GetValue<bool>(); } set { SetValue(value); } }
        public string InsuranceTypeCode { get { return GetValue<string>(); } set { SetValue(value); } }
        public string InterchangeControlNumber { get { return GetValue<string>(); } set { SetValue(value); } }
        public DateTime LastDownloadedDateTime { get { return GetValue<DateTime>(); } set { SetValue(value); } }
        /// <summary>
        /// Passes LastDownloadedDateTime explicitly so it reads and writes the same stored value,
        /// typed as nullable.
        /// </summary>
        public DateTime? LastDownloadedDateTimeNull { get { return GetValue<DateTime?>("LastDownloadedDateTime"); } set { SetValue(value, "LastDownloadedDateTime"); } }
        public string LastName { get { return GetValue<string>(); } set { SetValue(value); } }
        /// <summary>
        /// MailOrderEligible and PharmacyEligible are separate stored flags; nothing here ties one
        /// to the other.
        /// </summary>
        public bool MailOrderEligible { get { return GetValue<bool>(); } set { SetValue(value); } }
        public string MiddleName { get { return GetValue<string>(); } set { SetValue(value); } }
        public string Name { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid PatientUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string PayorID { get { return GetValue<string>(); } set { SetValue(value); } }
        public string Pcn { get { return GetValue<string>(); } set { SetValue(value); } }
        public bool PharmacyEligible { get { return GetValue<bool>(); } set { SetValue(value); } }
        public string Prefix { get { return GetValue<string>(); } set { SetValue(value); } }
        public string RelationshiptoCardHolder { get { return GetValue<string>(); } set { SetValue(value); } }
        /// <summary>
        /// The only related object in this class, keyed by StateUid; no Guid property of that name
        /// is declared here, so the link is read and set through this property.
        /// </summary>
        public ListState State { get { return GetRelatedObject<ListState>("StateUid"); } set { SetRelatedObject("StateUid", value); } }
        public string SubscriberID { get { return GetValue<string>(); } set { SetValue(value); } }
        public string Suffix { get { return GetValue<string>(); } set { SetValue(value); } }
        public string Zip { get { return GetValue<string>(); } set { SetValue(value); } }
        /// <summary>
        /// String constants for column names plus DbTableName, each equal to its member name;
        /// CardholderID and CardholderName are not among them.
        /// </summary>
        public static class DatabaseMetaData { public const string Address1 = "Address1"; public const string Address2 = "Address2"; public const string Bin = "Bin"; public const string City = "City"; public const string DbTableName = "PatienteRxEligibility"; public const string EffectiveDate = "EffectiveDate"; public const string EligibilityDate = "EligibilityDate"; public const string ExpirationDate = "ExpirationDate"; public const string FirstName = "FirstName"; public const string GroupID = "GroupID"; public const string GroupName = "GroupName"; public const string HealthPlanID = "HealthPlanID"; public const string HealthPlanName = "HealthPlanName"; public const string InsuranceTypeCode = "InsuranceTypeCode"; public const string InterchangeControlNumber = "InterchangeControlNumber"; public const string LastDownloadedDateTime = "LastDownloadedDateTime"; public const string LastName = "LastName"; public const string MailOrderEligible = "MailOrderEligible"; public const string MiddleName = "MiddleName"; public const string Name = "Name"; public const string PatientUid = "PatientUid"; public const string PatienteRxEligibilityUid = "PatienteRxEligibilityUid"; public const string PayorID = "PayorID"; public const string Pcn = "Pcn"; public const string PharmacyEligible = "PharmacyEligible"; public const string Prefix = "Prefix"; public const string State = "State"; public const string SubscriberID = "SubscriberID"; public const string Suffix = "Suffix"; public const string Zip = "Zip"; }
        /// <summary>
        /// Three names kept apart from DatabaseMetaData; PatientUid appears in both with the same
        /// value.
        /// </summary>
        public static class MetaData { public const string CardholderID = "CardholderID"; public const string CardholderName = "CardholderName"; public const string PatientUid = "PatientUid"; }
    }

    public class PatienteRxEligibilityFactory : ObjectFactory<PatienteRxEligibility>
    {
        /// <summary>
        /// Passes the context straight to the base factory.
        /// </summary>
        public PatienteRxEligibilityFactory(ObjectContext context) : base(context) { }
    }
}
