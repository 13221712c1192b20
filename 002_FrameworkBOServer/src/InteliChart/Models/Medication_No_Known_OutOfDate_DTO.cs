/*
 * Holds one no-known-medication record with an optional medication id, reported and modified
 * times, and the patient's vendor id and names, and is marked with IHaveAPatient.
 */
using System;


namespace FrameworkBO.Server.InteliChart.Models
{
    public class Medication_No_Known_OutOfDate_DTO : FrameworkBO.Server.InteliChart.Infrastructure.IHaveAPatient
    {
        public Guid? VendorMedicationId { get; set; }
        public DateTime ReportedDate { get; set; }
        public Guid VendorPersonId { get; set; }
        public DateTime VendorModifyDate { get; set; }
        public string PatientFirstName { get; set; }
        public string PatientLastName { get; set; }
        public string PatientExternalId { get; set; }
    }
}
