using System;

namespace FrameworkBO.Server.InteliChart.Models
{
    /// <summary>
    /// Appointment status lookup row not yet sent to the portal.
    /// </summary>
    public class AppointmentStatus_OutOfDate_DTO
    {
        public Guid VendorAppointmentStatusId { get; set; }
        public string Name { get; set; }
        public string VendorPracticeId { get; set; }
        public DateTime VendorModifyDate { get; set; }
    }
}
