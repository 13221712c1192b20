using System;
using System.Collections.Generic;

using cyviRix.FrameworkBO.InteliChart.Messages;
using cyviRix.FrameworkBO.InteliChart.Models;

namespace cyviRix.FrameworkBO.DravaTo.Models
{
    /// <summary>
    /// Intellichart Demographic Model aligned with EHR model
    /// </summary>
    public class DemographicsUpdateDto
    {
        /// <summary>
        /// Demographics
        /// </summary>
        public PersonVersion Demographics { get; set; }
        /// <summary>
        /// Addresses
        /// </summary>
        public List<AddressVersion> Addresses { get; set; } = new List<AddressVersion>();
        /// <summary>
        /// Phones
        /// </summary>
        public List<PhoneVersion> Phones { get; set; } = new List<PhoneVersion>();
        /// <summary>
        /// Emails
        /// </summary>
        public List<EmailVersion> Emails { get; set; } = new List<EmailVersion>();
        /// <summary>
        /// The vendor user id
        /// </summary>
        public object VendorUserId { get; set; }
        /// <summary>
        /// The vendor person id
        /// </summary>
        public string VendorPersonId { get; set; }
        /// <summary>
        /// The vendor practice id
        /// </summary>
        public string VendorPracticeId { get; set; }

        /// <summary>
        /// A person version
        /// </summary>
        public class PersonVersion
        {
            /// <summary>
            /// The identifier
            /// </summary>
            public SecureId Id { get; set; }
            /// <summary>
            /// The is deleted
            /// </summary>
            public bool? IsDeleted { get; set; }
            /// <summary>
            /// The last name
            /// </summary>
            public string LastName { get; set; }
            /// <summary>
            /// The first name
            /// </summary>
            public string FirstName { get; set; }
            /// <summary>
            /// The middle name
            /// </summary>
            public string MiddleName { get; set; }
            /// <summary>
            /// The maiden name
            /// </summary>
            public string MaidenName { get; set; }
            /// <summary>
            /// The preferred name
            /// </summary>
            public string PreferredName { get; set; }
            /// <summary>
            /// The previous last name
            /// </summary>
            public string PreviousLastName { get; set; }
            /// <summary>
            /// The birth date
            /// </summary>
            public DateTime? BirthDate { get; set; }
            /// <summary>
            /// The prefix
            /// </summary>
            public string Prefix { get; set; }
            /// <summary>
            /// The suffix
            /// </summary>
            public string Suffix { get; set; }
            /// <summary>
            /// The degree
            /// </summary>
            public string Degree { get; set; }
            /// <summary>
            /// The title
            /// </summary>
            public string Title { get; set; }
            /// <summary>
            /// The gender
            /// </summary>
            public string Gender { get; set; }
            /// <summary>
            /// The marital status
            /// </summary>
            public string MaritalStatus { get; set; }
            /// <summary>
            /// The race
            /// </summary>
            public string Race { get; set; }
            /// <summary>
            /// The source race
            /// </summary>
            public string SourceRace { get; set; }
            /// <summary>
            /// The ethnicity
            /// </summary>
            public string Ethnicity { get; set; }
            /// <summary>
            /// The source ethnicity
            /// </summary>
            public string SourceEthnicity { get; set; }
            /// <summary>
            /// The language
            /// </summary>
            public string Language { get; set; }
            /// <summary>
            /// The source language
            /// </summary>
            public string SourceLanguage { get; set; }
            /// <summary>
            /// The deceased status
            /// </summary>
            public bool? IsDeceased { get; set; }
            /// <summary>
            /// The create date
            /// </summary>
            public DateTime? CreateDate { get; set; }
            /// <summary>
            /// Ethnicity entries for the person, kept beside the single Ethnicity and
            /// SourceEthnicity values. Unlike the Addresses, Phones and Emails lists this one has
            /// no initializer, so it is null until set and callers must check before enumerating.
            /// </summary>
            public List<PersonEthnicityVersion> PersonEthnicityList { get; set; }
            /// <summary>
            /// The vendor person identifier
            /// </summary>
            public string VendorPersonId { get; set; }
        }

        /// <summary>
        /// An address version.
        /// </summary>
        public class AddressVersion
        {
            /// <summary>
            /// The identifier
            /// </summary>
            public SecureId Id { get; set; }
            /// <summary>
            /// The delete status
            /// </summary>
            public bool? IsDeleted { get; set; }
            /// <summary>
            /// The code
            /// </summary>
            public string Code { get; set; }
            /// <summary>
            /// The description
            /// </summary>
            public string Description { get; set; }
            /// <summary>
            /// The first line of the address
            /// </summary>
            public string AddressLine1 { get; set; }
            /// <summary>
            /// The second line of the address.
            /// </summary>
            public string AddressLine2 { get; set; }
            /// <summary>
            /// The city
            /// </summary>
            public string City { get; set; }
            /// <summary>
            /// The state
            /// </summary>
            public string State { get; set; }
            /// <summary>
            /// The zip code
            /// </summary>
            public string Zip { get; set; }
            /// <summary>
            /// The county
            /// </summary>
            public string County { get; set; }
            /// <summary>
            /// The country
            /// </summary>
            public string Country { get; set; }
            /// <summary>
            /// The is primary status
            /// </summary>
            public bool? IsPrimary { get; set; }
            /// <summary>
            /// The is current status
            /// </summary>
            public bool? IsCurrent { get; set; }
            /// <summary>
            /// The create date
            /// </summary>
            public DateTime? CreateDate { get; set; }
        }

        /// <summary>
        /// An email version.
        /// </summary>
        public class EmailVersion
        {
            /// <summary>
            /// The identifier
            /// </summary>
            public SecureId Id { get; set; }
            /// <summary>
            /// The delete status
            /// </summary>
            public bool? IsDeleted { get; set; }
            /// <summary>
            /// The telecommunication usage code
            /// </summary>
            public string TelecommunicationUsageCode { get; set; }
            /// <summary>
            /// The telecommunication usage description
            /// </summary>
            public string TelecommunicationUsageDescription { get; set; }
            /// <summary>
            /// The email
            /// </summary>
            public string Address { get; set; }
            /// <summary>
            /// The create date
            /// </summary>
            public string CreateDate { get; set; }
        }

        /// <summary>
        /// A phone version
        /// </summary>
        public class PhoneVersion
        {
            /// <summary>
            /// The identifier
            /// </summary>
            public SecureId Id { get; set; }
            /// <summary>
            /// The delete status
            /// </summary>
            public bool? IsDeleted { get; set; }
            /// <summary>
            /// The telecommunication type code
            /// </summary>
            public string TelecommunicationTypeCode { get; set; }
            /// <summary>
            /// The telecommunication type description
            /// </summary>
            public string TelecommunicationTypeDescription { get; set; }
            /// <summary>
            /// The telecommunication usage code
            /// </summary>
            public string TelecommunicationUsageCode { get; set; }
            /// <summary>
            /// The telecommunication usage description
            /// </summary>
            public string TelecommunicationUsageDescription { get; set; }
            /// <summary>
            /// The phone extension
            /// </summary>
            public string Extension { get; set; }
            /// <summary>
            /// The phone number
            /// </summary>
            public string Number { get; set; }
            /// <summary>
            /// The create date
            /// </summary>
            public DateTime? CreateDate { get; set; }
        }

        /// <summary>
        /// A personEthinicity version
        /// </summary>
        public class PersonEthnicityVersion
        {
            /// <summary>
            /// The ethnicity id
            /// </summary>
            public string EthnicityId { get; set; }
            /// <summary>
            /// The source ethnicity
            /// </summary>
            public string SourceEthnicity { get; set; }
            /// <summary>
            /// The source description
            /// </summary>
            public string Description { get; set; }
            /// <summary>
            /// The external ethnicity description
            /// </summary>
            public string ExternalDescription { get; set; }
            /// <summary>
            /// The external ethnicity id
            /// </summary>
            public string ExternalEthnicityId { get; set; }
            /// <summary>
            /// The source term
            /// </summary>
            public string SourceTerm { get; set; }
            /// <summary>
            /// The source code term
            /// </summary>
            public string SourceCodeTerm { get; set; }
        }

        /// <summary>
        /// A container for a protected identifier.
        /// </summary>
        public class SecureId
        {
            /// <summary>
            /// The encrypted value.
            /// </summary>
            public string EncryptedValue { get; set; }
        }
    }
}
