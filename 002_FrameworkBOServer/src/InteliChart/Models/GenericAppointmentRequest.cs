using System;
using System.Collections.Generic;

namespace FrameworkBO.Server.InteliChart.Models
{
    /// <summary>
    /// An appointment request sent through the portal's generic request form: who asked, for whom,
    /// where, with which resource and reason, and the time slots the patient offered as text.
    /// </summary>
    public class GenericAppointmentRequest
    {
        public SecureId Id { get; set; }
        public string VendorPracticeId { get; set; }
        public string VendorRequesterPersonId { get; set; }
        public string VendorAppointmentForPersonId { get; set; }
        public string VendorLocationId { get; set; }
        public string VendorAppointmentResourceId { get; set; }
        public string VendorAppointmentReasonId { get; set; }
        public string VendorInsurancePolicyId { get; set; }
        public DateTime RequestDate { get; set; }
        public string Details { get; set; }
        public List<string> RequestedAppointmentSlots { get; set; } = new List<string>();
    }
}
