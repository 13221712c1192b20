/*
 * Holds a person's demographic and contact record: names, birth and death dates, gender fields,
 * race, ethnicity, language, addresses, phones and emails, each mapped to one named stored value
 * on the entity base. Coded values are reached through Guid keys such as GenderUid and
 * LanguageUid. Other entities find the person the other way, through their own PersonUid field, as
 * lists, a relation or single inverse objects. Addresses and phones are kept as strings and
 * rebuilt as Address and Phone objects. The email helpers at the end pick an address and judge
 * whether it can be used, each building on the one before.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class Person : EntityObject
    {
        public Guid PersonUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        /// <summary>
        /// Lists Account rows related by their PersonUid field; MainAccount below is a separate
        /// link held in this person's own MainAccountUid.
        /// </summary>
        public IEntityObjectList<Account> AccountPerson { get { return GetRelatedObjects<Account>("PersonUid"); } }
        /// <summary>
        /// Address1 and Address2 are stored as strings written by Address.XmlOf and read back with
        /// Address.Of, which also receives this person.
        /// </summary>
        public Address Address1 { get { return Address.Of(this, GetValue<string>()); } set { SetValue(Address.XmlOf(value)); } }
        public Address Address2 { get { return Address.Of(this, GetValue<string>()); } set { SetValue(Address.XmlOf(value)); } }
        /// <summary>
        /// Age, AgeInDays and AgeInYears are read as stored; this class does not compute them from
        /// Birthdate.
        /// </summary>
        public string Age { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid AgeGroup { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public int AgeInDays { get { return GetValue<int>(); } set { SetValue(value); } }
        public int AgeInYears { get { return GetValue<int>(); } set { SetValue(value); } }
        public string AkaFirstName { get { return GetValue<string>(); } set { SetValue(value); } }
        public string AkaLastName { get { return GetValue<string>(); } set { SetValue(value); } }
        public bool BadAddress1 { get { return GetValue<bool>(); } set { SetValue(value); } }
        public Guid BirthGenderUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        /// <summary>
        /// Unlike Birthdate, which is a NeoDate, the time of birth is a nullable DateTime with no
        /// non-null twin.
        /// </summary>
        public DateTime? BirthTime { get { return GetValue<DateTime?>(); } set { SetValue(value); } }
        public NeoDate Birthdate { get { return GetValue<NeoDate>(); } set { SetValue(value); } }
        public NeoDate Deathdate { get { return GetValue<NeoDate>(); } set { SetValue(value); } }
        public ListDominantHand DominantHand { get { return GetRelatedObject<ListDominantHand>("DominantHandUid"); } set { SetRelatedObject("DominantHandUid", value); } }
        public Guid DominantHandUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid DriverLicenseAttachmentUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string DriverLicenseNumber { get { return GetValue<string>(); } set { SetValue(value); } }
        public string DriverLicenseState { get { return GetValue<string>(); } set { SetValue(value); } }
        public string Email1 { get { return GetValue<string>(); } set { SetValue(value); } }
        /// <summary>
        /// Email1MessagingAllowed and Email2MessagingAllowed are stored flags only;
        /// GetFirstEmailAddress and GetEmailAddress do not consult them.
        /// </summary>
        public bool Email1MessagingAllowed { get { return GetValue<bool>(); } set { SetValue(value); } }
        public string Email2 { get { return GetValue<string>(); } set { SetValue(value); } }
        public bool Email2MessagingAllowed { get { return GetValue<bool>(); } set { SetValue(value); } }
        /// <summary>
        /// Not considered by GetFirstEmailAddress or GetEmailAddress, which look only at Email1 and
        /// Email2.
        /// </summary>
        public string EmailDirect { get { return GetValue<string>(); } set { SetValue(value); } }
        public string FirstName { get { return GetValue<string>(); } set { SetValue(value); } }
        public string FullDisplayName { get { return GetValue<string>(); } set { SetValue(value); } }
        public string FullName { get { return GetValue<string>(); } set { SetValue(value); } }
        public string FullNameFormal { get { return GetValue<string>(); } set { SetValue(value); } }
        /// <summary>
        /// Gender, BirthGender and GenderIdentity all resolve to ListGender but through separate
        /// keys (GenderUid, BirthGenderUid, GenderIdentityUid), so each can hold a different entry.
        /// </summary>
        public ListGender Gender { get { return GetRelatedObject<ListGender>("GenderUid"); } set { SetRelatedObject("GenderUid", value); } }
        public Guid GenderIdentityUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid GenderUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        /// <summary>
        /// Returns Email1 unless it is null or empty, otherwise Email2, which may itself be null or
        /// empty. For example, with Email1 empty and Email2 set, Email2 is returned; a
        /// whitespace-only Email1 is still returned, because only IsNullOrEmpty is tested, and
        /// Email2 is then never reached.
        /// </summary>
        public string GetFirstEmailAddress() { return !string.IsNullOrEmpty(Email1) ? Email1 : Email2; }
        public bool Hispanic { get { return GetValue<bool>(); } set { SetValue(value); } }
        public bool Inactive { get { return GetValue<bool>(); } set { SetValue(value); } }
        public string InternalName { get { return GetValue<string>(); } set { SetValue(value); } }
        public bool InterpreterRequired { get { return GetValue<bool>(); } set { SetValue(value); } }
        /// <summary>
        /// Language and LanguagePreferred both resolve to ListLanguage, through LanguageUid and
        /// LanguagePreferredUid respectively.
        /// </summary>
        public ListLanguage Language { get { return GetRelatedObject<ListLanguage>("LanguageUid"); } set { SetRelatedObject("LanguageUid", value); } }
        public Guid LanguageUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public DateTime LastModifiedDate { get { return GetValue<DateTime>(); } set { SetValue(value); } }
        public string LastName { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid LivesWithPersonUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string MaidenName { get { return GetValue<string>(); } set { SetValue(value); } }
        public ListMaritalStatus MaritalStatus { get { return GetRelatedObject<ListMaritalStatus>("MaritalStatusUid"); } set { SetRelatedObject("MaritalStatusUid", value); } }
        public Guid MaritalStatusUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string MiddleName { get { return GetValue<string>(); } set { SetValue(value); } }
        public string MotherMaidenFirstName { get { return GetValue<string>(); } set { SetValue(value); } }
        public string MotherMaidenName { get { return GetValue<string>(); } set { SetValue(value); } }
        public string Name { get { return GetValue<string>(); } set { SetValue(value); } }
        /// <summary>
        /// When set, GetEmailAddress reports the address as invalid even if Email1 or Email2 holds
        /// a value.
        /// </summary>
        public bool NoEmailAddressProvided { get { return GetValue<bool>(); } set { SetValue(value); } }
        public string Notes { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid PatientCenterUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        /// <summary>
        /// A single Patient found through its PersonUid field rather than through a key stored on
        /// this person; PersonWebPerson and UserPRMPerson below are read the same way.
        /// </summary>
        public Patient PatientPerson { get { return GetInverseObject<Patient>("PersonUid"); } }
        public IEntityObjectList<PersonContact> PersonContactPerson { get { return GetRelatedObjects<PersonContact>("PersonUid"); } }
        /// <summary>
        /// Uses the two-type form of GetRelatedObjects, so it returns a PersonEmployerRelation over
        /// PersonEmployer rows rather than an IEntityObjectList.
        /// </summary>
        public PersonEmployerRelation PersonEmployerPerson { get { return GetRelatedObjects<PersonEmployer, PersonEmployerRelation>("PersonUid"); } }
        public PersonWeb PersonWebPerson { get { return GetInverseObject<PersonWeb>("PersonUid"); } }
        /// <summary>
        /// Each of Phone1 to Phone4 is a string written by Phone.XmlOf and read back with Phone.Of,
        /// paired with its own MessagingAllowed flag.
        /// </summary>
        public Phone Phone1 { get { return Phone.Of(this, GetValue<string>()); } set { SetValue(Phone.XmlOf(value)); } }
        public bool Phone1MessagingAllowed { get { return GetValue<bool>(); } set { SetValue(value); } }
        public Phone Phone2 { get { return Phone.Of(this, GetValue<string>()); } set { SetValue(Phone.XmlOf(value)); } }
        public bool Phone2MessagingAllowed { get { return GetValue<bool>(); } set { SetValue(value); } }
        public Phone Phone3 { get { return Phone.Of(this, GetValue<string>()); } set { SetValue(Phone.XmlOf(value)); } }
        public bool Phone3MessagingAllowed { get { return GetValue<bool>(); } set { SetValue(value); } }
        public Phone Phone4 { get { return Phone.Of(this, GetValue<string>()); } set { SetValue(Phone.XmlOf(value)); } }
        public bool Phone4MessagingAllowed { get { return GetValue<bool>(); } set { SetValue(value); } }
        public Guid PhotoAttachmentUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string PreferredContactMethod { get { return GetValue<string>(); } set { SetValue(value); } }
        public string Prefix { get { return GetValue<string>(); } set { SetValue(value); } }
        public ListEthnicity PrimaryEthnicity { get { return GetRelatedObject<ListEthnicity>("PrimaryEthnicityUid"); } set { SetRelatedObject("PrimaryEthnicityUid", value); } }
        public Guid PrimaryEthnicityUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public ListRace PrimaryRace { get { return GetRelatedObject<ListRace>("PrimaryRaceUid"); } set { SetRelatedObject("PrimaryRaceUid", value); } }
        public Guid PrimaryRaceUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid PronounUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public IEntityObjectList<RelPersonEthnicity> RelPersonEthnicityPerson { get { return GetRelatedObjects<RelPersonEthnicity>("PersonUid"); } }
        public IEntityObjectList<RelPersonRace> RelPersonRacePerson { get { return GetRelatedObjects<RelPersonRace>("PersonUid"); } }
        public Guid SexualOrientationUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string SocialSecurityNumber { get { return GetValue<string>(); } set { SetValue(value); } }
        public string Suffix { get { return GetValue<string>(); } set { SetValue(value); } }
        public bool TranslatorRequired { get { return GetValue<bool>(); } set { SetValue(value); } }
        public string UserName { get { return GetValue<string>(); } set { SetValue(value); } }
        public UserPRM UserPRMPerson { get { return GetInverseObject<UserPRM>("PersonUid"); } }
        public ListGender BirthGender { get { return GetRelatedObject<ListGender>("BirthGenderUid"); } set { SetRelatedObject("BirthGenderUid", value); } }
        /// <summary>
        /// Column names for a few fields as strings; PersonUid here equals PersonUidProperty at the
        /// end of the class.
        /// </summary>
        public static class DatabaseMetaData { public const string Birthdate = "Birthdate"; public const string FirstName = "FirstName"; public const string LastName = "LastName"; public const string MaritalStatus = "MaritalStatus"; public const string MiddleName = "MiddleName"; public const string PersonUid = "PersonUid"; public const string Prefix = "Prefix"; public const string Suffix = "Suffix"; }
        public ListGender GenderIdentity { get { return GetRelatedObject<ListGender>("GenderIdentityUid"); } set { SetRelatedObject("GenderIdentityUid", value); } }
        /// <summary>
        /// Keyed by this person's own MainAccountUid, unlike AccountPerson above, which is gathered
        /// through each Account's PersonUid.
        /// </summary>
        public Account MainAccount { get { return GetRelatedObject<Account>("MainAccountUid"); } set { SetRelatedObject("MainAccountUid", value); } }
        public Guid MainAccountUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        /// <summary>
        /// The only name here, FullName, is also the value GetEmailAddress puts into its message.
        /// </summary>
        public static class MetaData { public const string FullName = "FullName"; }
        /// <summary>
        /// PhotoAttachment and PhotoAttachmentUid share the PhotoAttachmentUid key, so both
        /// describe the same attachment link.
        /// </summary>
        public Attachment PhotoAttachment { get { return GetRelatedObject<Attachment>("PhotoAttachmentUid"); } set { SetRelatedObject("PhotoAttachmentUid", value); } }
        public ListMisc SexualOrientation { get { return GetRelatedObject<ListMisc>("SexualOrientationUid"); } set { SetRelatedObject("SexualOrientationUid", value); } }
        public ListLanguage LanguagePreferred { get { return GetRelatedObject<ListLanguage>("LanguagePreferredUid"); } set { SetRelatedObject("LanguagePreferredUid", value); } }
        public Guid LanguagePreferredUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public IEntityObjectList<RelPatientPersonWeb> RelPatientPersonWebPerson { get { return GetRelatedObjects<RelPatientPersonWeb>("PersonUid"); } }
        public string AkaFullNameOnly { get { return GetValue<string>(); } set { SetValue(value); } }

        /// <summary>The first email address; <paramref name="isInvalid"/> when there is none or the person gave none.</summary>
        public string GetEmailAddress(out bool isInvalid)
        {
            // Reuses GetFirstEmailAddress, so Email1 wins whenever it is non-empty.
            string address = GetFirstEmailAddress();
            // The address is returned even when flagged: with NoEmailAddressProvided set and
            // Email1 holding a value, that value comes back with isInvalid true.
            // IsNullOrWhiteSpace here catches the whitespace-only Email1 that GetFirstEmailAddress
            // lets through.
            isInvalid = NoEmailAddressProvided || string.IsNullOrWhiteSpace(address);
            return address;
        }

        /// <summary>The first email address, or empty with <paramref name="invalidMessage"/> saying why when there is none.</summary>
        public string GetEmailAddress(out string invalidMessage)
        {
            bool isInvalid;
            // Delegates to the bool overload so both overloads judge validity the same way.
            string address = GetEmailAddress(out isInvalid);
            // NoEmailAddressProvided is checked first, so a person flagged that way gets the
            // "(none provided)" text even if an address is stored. If FullName is null, string
            // concatenation treats it as empty and the message begins with the space.
            invalidMessage = !isInvalid ? string.Empty : NoEmailAddressProvided ? FullName + " has no email address (none provided)" : FullName + " has no email address";
            // Unlike the bool overload, an invalid address is replaced by an empty string, so
            // callers never receive a flagged value from this overload.
            return isInvalid ? string.Empty : address;
        }
        /// <summary>
        /// Equals the key string used by the GetInverseObject and GetRelatedObjects lookups above,
        /// given here as a constant.
        /// </summary>
        public const string PersonUidProperty = "PersonUid";
    }

    public class PersonFactory : ObjectFactory<Person>
    {
        /// <summary>
        /// Forwards the context to ObjectFactory&lt;Person&gt; and adds nothing else.
        /// </summary>
        public PersonFactory(ObjectContext context) : base(context) { }
    }
}
