/*
 * Holds one observation value for a patient with its vital signs record id, encounter, completion
 * flag, visit type, two metric values, reference range, abnormal flag, item name and LOINC code.
 */
using System;


namespace FrameworkBO.Server.InteliChart.Models
{
    public class Observation_Order_Vital_Item_OutOfDate_DTO: FrameworkBO.Server.InteliChart.Infrastructure.IHaveAPatient
    {
        public Guid ObservationValueUid { get; set; }
        public Guid VendorVitalSignsId { get; set; }
        public Guid VendorPersonId { get; set; }
        public string PatientFirstName { get; set; }
        public string PatientLastName { get; set; }
        public string PatientExternalId { get; set; }
        public Guid? VendorEncounterId { get; set; }
        public bool IsCompleted { get; set; }
        public Guid? VisitTypeUid { get; set; }
        /// <summary>
        /// One of three timestamps, together with the reported and last modified times.
        /// </summary>
        public DateTime VendorModifyDate { get; set; }
        public DateTime ReportedDate { get; set; }
        public Guid? ObservationItemUid { get; set; }
        /// <summary>
        /// Metric values and the reference range are strings, so comparing a value with its range
        /// needs parsing first.
        /// </summary>
        public string MetricValue1 { get; set; }
        public string MetricValue2 { get; set; }
        public string ReferenceMin { get; set; }
        public string ReferenceMax { get; set; }
        public bool IsVitals { get; set; }
        public DateTime LastModifiedDate { get; set; }
        public string AbnormalFlagCode { get; set; }
        public string ObservationItemName { get; set; }
        public string LOINC { get; set; }
    }
}
