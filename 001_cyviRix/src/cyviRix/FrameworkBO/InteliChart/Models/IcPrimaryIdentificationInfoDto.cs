using System;

namespace cyviRix.FrameworkBO.InteliChart.Models
{
    /// <summary>
    /// The patient's primary identification (driver's licence) as read from the portal: the person's details on it,
    /// the card images and a patient photo. Every field is optional.
    /// </summary>
    public class IcPrimaryIdentificationInfoDto : IIcPatientIntakeUpdateDto
    {
        public string VendorPersonId { get; set; }
        public string VendorPracticeId { get; set; }
        public string FirstName { get; set; }
        public string MiddleName { get; set; }
        public string LastName { get; set; }
        public DateTime? DateOfBirth { get; set; }
        /// <summary>The gender as text; its first letter is the ANSI code.</summary>
        public string Gender { get; set; }
        public string AddressLine1 { get; set; }
        public string AddressLine2 { get; set; }
        public string City { get; set; }
        public string State { get; set; }
        public string ZipCode { get; set; }
        /// <summary>The driver's licence number.</summary>
        public string PrimaryIdentificationNumber { get; set; }
        public byte[] PrimaryIdentificationFrontImage { get; set; }
        public string PrimaryIdentificationFrontImageContentType { get; set; } = "image/jpeg";
        public byte[] PrimaryIdentificationBackImage { get; set; }
        public string PrimaryIdentificationBackImageContentType { get; set; } = "image/jpeg";
        public byte[] PatientPhotoImage { get; set; }
        public string PatientPhotoImageContentType { get; set; } = "image/jpeg";
        public DateTime? CapturedDate { get; set; }
    }
}
