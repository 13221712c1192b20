/*
 * Describes an appointment type by name, id and external id, with flags for patient requests and
 * inactivity.
 */
using System;

namespace FrameworkBO.Server.InteliChart.Models
{
    public class AppointmentTypeDto
    {
        public string Name { get; set; }
        public Guid AppointmentTypeUid { get; set; }
        public string ExternalID { get; set; }
        public bool AllowPatientRequest { get; set; }
        public bool Inactive { get; set; }
    }
}
