/*
 * Describes a person in full: names and aliases, birth and death data, gender, identity and
 * pronoun references, race and ethnicity, language and interpreter needs, two addresses, two
 * emails and four phones with messaging and SMS flags for each, driver licence, SSN, photo and
 * notes. Coded values are Guid keys, such as GenderUid or MaritalStatusUid. Id and PersonUid are
 * separate fields, and the Guid arrays stay null until assigned.
 */
using System;

namespace AppService.Core.Models.FindControl
{
    public class FcPersonDto
    {
        public FcAddressDto Address1 { get; set; }
        public FcAddressDto Address2 { get; set; }
        public string AkaFirstName { get; set; }
        public string AkaLastName { get; set; }
        public bool BadAddress1 { get; set; }
        /// <summary>
        /// BirthDate and BirthTime are separate nullable DateTimes, and this type does not combine
        /// them.
        /// </summary>
        public DateTime? BirthDate { get; set; }
        public Guid BirthGenderUid { get; set; }
        public DateTime? BirthTime { get; set; }
        public DateTime? DeathDate { get; set; }
        public Guid DominantHandUid { get; set; }
        public Guid DriverLicenceAttachmentUid { get; set; }
        public string DriverLicenseNumber { get; set; }
        public string DriverLicenseState { get; set; }
        public string Email1 { get; set; }
        /// <summary>
        /// Each email and phone carries its own MessagingAllowed flag, so permission is held per
        /// channel rather than per person.
        /// </summary>
        public bool Email1MessagingAllowed { get; set; }
        public string Email2 { get; set; }
        public bool Email2MessagingAllowed { get; set; }
        public Guid[] EthnicityUids { get; set; }
        public string FirstName { get; set; }
        public Guid GenderIdentityUid { get; set; }
        public Guid GenderUid { get; set; }
        /// <summary>
        /// Hispanic is a bool held apart from EthnicityUids.
        /// </summary>
        public bool Hispanic { get; set; }
        public Guid Id { get; set; }
        public bool Inactive { get; set; }
        public bool InterpreterRequired { get; set; }
        public Guid LanguageUid { get; set; }
        public string LastName { get; set; }
        public Guid LivesWithPersonUid { get; set; }
        public string MaidenName { get; set; }
        public Guid MaritalStatusUid { get; set; }
        public string MiddleName { get; set; }
        /// <summary>
        /// This flag is independent of whether Email1 or Email2 hold text.
        /// </summary>
        public bool NoEmailAddressProvided { get; set; }
        public string Notes { get; set; }
        public Guid PatientCenterUid { get; set; }
        public Guid PersonUid { get; set; }
        public FcPhoneDto Phone1 { get; set; }
        public bool Phone1MessagingAllowed { get; set; }
        /// <summary>
        /// Each phone also has its own SmsEnabledDefault flag, separate from its MessagingAllowed
        /// flag.
        /// </summary>
        public bool Phone1SmsEnabledDefault { get; set; }
        public FcPhoneDto Phone2 { get; set; }
        public bool Phone2MessagingAllowed { get; set; }
        public bool Phone2SmsEnabledDefault { get; set; }
        public FcPhoneDto Phone3 { get; set; }
        public bool Phone3MessagingAllowed { get; set; }
        public bool Phone3SmsEnabledDefault { get; set; }
        public FcPhoneDto Phone4 { get; set; }
        public bool Phone4MessagingAllowed { get; set; }
        public bool Phone4SmsEnabledDefault { get; set; }
        public Guid PhotoAttachmentUid { get; set; }
        public string PreferredContactMethod { get; set; }
        public string Prefix { get; set; }
        public Guid PronounUid { get; set; }
        public Guid[] RaceUids { get; set; }
        public Guid SexualOrientationUid { get; set; }
        public string SocialSecurityNumber { get; set; }
        public string Suffix { get; set; }
        public bool TranslatorRequired { get; set; }
    }
}
