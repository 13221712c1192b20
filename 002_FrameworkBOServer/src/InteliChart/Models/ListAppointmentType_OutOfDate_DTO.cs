/*
 * Holds one appointment type row with its external id, name, description, patient-request flag,
 * modification time and a deleted flag.
 */
using System;

namespace FrameworkBO.Server.InteliChart.Models
{
    public class ListAppointmentType_OutOfDate_DTO
    {
        public Guid AppointmentTypeUid { get; set; }
        public string ExternalID { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public bool AllowPatientRequest { get; set; }
        public DateTime LastModifiedDate { get; set; }
        public bool IsDeleted { get; set; }
    }
}
