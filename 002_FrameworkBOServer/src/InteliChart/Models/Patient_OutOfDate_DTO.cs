/*
 * A flat row of patient demographics: names, dates of birth and death, addresses, emails, language
 * and marital status. Phones are held in four numbered slots, and each slot has a number, a
 * nullable type id, an SMS flag and its own last-modified date. Implements IHaveFourPhones.
 * Separate person and patient modification dates are also kept.
 */
using System;
using AppService.Core;
using FrameworkBO.Server.InteliChart.Infrastructure;
using FrameworkBO.Server.InteliChart.Models;

namespace FrameworkBO.Server.InteliChart.Models
{
    public class Patient_OutOfDate_DTO : IHaveFourPhones
    {
        public Guid PersonUid { get; set; }
        public string ExternalID { get; set; }
        public string LastName { get; set; }
        public string FirstName { get; set; }
        public string MiddleName { get; set; }
        public string AkaFirstName { get; set; }
        public string AkaLastName { get; set; }
        public string MaidenName { get; set; }
        public string Suffix { get; set; }
        /// <summary>
        /// Nullable, so a missing birth or death date stays null.
        /// </summary>
        public DateTime? Birthdate { get; set; }
        public DateTime? DeathDate { get; set; }
        public string SocialSecurityNumber { get; set; }
        public string Address1 { get; set; }
        public string PreviousAddress { get; set; }
        public string PhoneNumber1 { get; set; }
        public string PhoneNumber2 { get; set; }
        public string PhoneNumber3 { get; set; }
        public string PhoneNumber4 { get; set; }
        /// <summary>
        /// Slot n's type id goes with PhoneNumbern. Null means no type is set for that slot.
        /// </summary>
        public Guid? PhoneType1 { get; set; }
        public Guid? PhoneType2 { get; set; }
        public Guid? PhoneType3 { get; set; }
        public Guid? PhoneType4 { get; set; }
        /// <summary>
        /// Plain bool, so a slot without data reads as not SMS-enabled.
        /// </summary>
        public bool Phone1SMSEnabled { get; set; }
        public bool Phone2SMSEnabled { get; set; }
        public bool Phone3SMSEnabled { get; set; }
        public bool Phone4SMSEnabled { get; set; }
        public string Email1 { get; set; }
        public string Email2 { get; set; }
        public string Gender { get; set; }
        public string PrimaryLanguage { get; set; }
        public string MaritalStatus { get; set; }
        public string LanguageText { get; set; }
        public string LanguageCode { get; set; }
        public DateTime PersonLastModifiedDate { get; set; }
        public DateTime PatientLastModifiedDate { get; set; }
        /// <summary>
        /// Each phone slot keeps its own non-nullable modification date. An unused slot reads as
        /// DateTime.MinValue.
        /// </summary>
        public DateTime Phone1LastModifiedDate { get; set; }
        public DateTime Phone2LastModifiedDate { get; set; }
        public DateTime Phone3LastModifiedDate { get; set; }
        public DateTime Phone4LastModifiedDate { get; set; }
    }
}
