/*
 * Holds one patient medication with prescribing details, drug codes and names, start and stop
 * dates, and the patient's id and names, and is marked with IHaveAPatient.
 */
using System;


namespace FrameworkBO.Server.InteliChart.Models
{
    public class Medication_OutOfDate_DTO : FrameworkBO.Server.InteliChart.Infrastructure.IHaveAPatient
    {
        public Guid RelPatientMedicationUid { get; set; }
        public Guid PersonUid { get; set; }
        public string PatientFirstName { get; set; }
        public string PatientLastName { get; set; }
        public string PatientExternalId { get; set; }
        public Guid? ProviderUid { get; set; }
        public Guid? VisitUid { get; set; }
        public string NDCCode { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime StopDate { get; set; }
        public string Sig { get; set; }
        public string Dosage { get; set; }
        /// <summary>
        /// Quantity and refills are strings, so any numeric use needs parsing by the reader.
        /// </summary>
        public string Quantity { get; set; }
        public string Refills { get; set; }
        public string RefillInstructions { get; set; }
        public string brand { get; set; }
        public string generic { get; set; }
        /// <summary>
        /// Yes/no facts are kept as ints, not bools, so callers test the number. This class puts no
        /// limit on the values.
        /// </summary>
        public int CanBeGeneric { get; set; }
        public string PrescribedBy { get; set; }
        public string RxNormCode { get; set; }
        public string NCIRouteCode { get; set; }
        public string Type { get; set; }
        public int IsPrescribedElsewhere { get; set; }
        public DateTime VendorModifyDate { get; set; }
    }
}
