/*
 * Carries one appointment status change as vendor status and appointment ids plus an optional
 * time, and can be used wherever IIcPatientIntakeUpdateDto is expected.
 */
using System;

using cyviRix.FrameworkBO.InteliChart.Models;

namespace FrameworkBO.Server.InteliChart.Models
{
    public class IcAppointmentStatusUpdateDto : IIcPatientIntakeUpdateDto
    {
        public string VendorAppointmentStatusId { get; set; }
        public string VendorAppointmentId { get; set; }
        public DateTime? OccurredOn { get; set; }
    }
}
