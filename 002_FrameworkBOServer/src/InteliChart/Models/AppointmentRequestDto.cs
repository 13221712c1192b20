using System;

namespace FrameworkBO.Server.InteliChart.Models
{
    /// <summary>
    /// An appointment a patient asked for through the portal: who asked, for whom, where, with
    /// which resource and reason, when, and the patient's details as entered.
    /// </summary>
    public class AppointmentRequestDto : VendorIdBase
    {
        public string VendorPracticeId { get; set; }
        public string VendorRequesterPersonId { get; set; }
        public string VendorAppointmentForPersonId { get; set; }
        public string VendorLocationId { get; set; }
        public string VendorAppointmentResourceId { get; set; }
        public string VendorAppointmentReasonId { get; set; }
        public string VendorInsurancePolicyId { get; set; }
        public DateTime? RequestDate { get; set; }
        public DateTime? StartDate { get; set; }
        public string Details { get; set; }
        public AppointmentRequestPatientDto Patient { get; set; }
    }

    /// <summary>
    /// The patient's details as entered with an appointment request.
    /// </summary>
    public class AppointmentRequestPatientDto
    {
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public DateTime? BirthDate { get; set; }
        public string Gender { get; set; }
        public string AddressLine1 { get; set; }
        public string City { get; set; }
        public string State { get; set; }
        public string Zip { get; set; }
        public string PhoneNumber { get; set; }
        public int PhoneType { get; set; }
        public int PhoneFrequency { get; set; }
        public string EmailAddress { get; set; }
    }
}
