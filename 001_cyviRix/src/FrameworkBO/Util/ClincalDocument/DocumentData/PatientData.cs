/*
 * Holds the patient fields that the patient helper turns into a CDA patient role. The four lists
 * start empty, so mappers can add to them without null checks. Id and the coded values stay null
 * until they are set, and DOB is a value that always exists.
 */
using System;
using System.Collections.Generic;

namespace FrameworkBO.Util.ClincalDocument.DocumentData
{
    /// <summary>The patient of a document header (record target).</summary>
    public class PatientData
    {
        public IdentifierDataType Id { get; set; }
        public List<PersonName> Names { get; set; } = new List<PersonName>();
        public List<AddressData> Address { get; set; } = new List<AddressData>();
        public List<PhoneData> PhoneNumbers { get; set; } = new List<PhoneData>();
        public List<EmailData> EmailAddresses { get; set; } = new List<EmailData>();
        public GenderCode GenderCode { get; set; }
        public MaritalStatus MaritalStatus { get; set; }
        public DateTime DOB { get; set; }
        public RaceCode Race { get; set; }
        public LanguageCode LanguageCode { get; set; }
        public EthnicGroupCode EthnicGroup { get; set; }
    }
}
