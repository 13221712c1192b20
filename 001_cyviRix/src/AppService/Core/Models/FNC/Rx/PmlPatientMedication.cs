/*
 * One row of the patient medication list: display fields such as name, description, status,
 * provider and stop date, per-row permission flags for actions like delete, refill, print and
 * discontinue, risk and state flags, and the history record it came from in RelPatientMedication.
 */
using System;
using AppService.Core.Models.Medication;

namespace AppService.Core.Models.FNC.Rx
{
    public class PmlPatientMedication
    {
        public class PmlPatientMedicationListSortComparer
        {
        }

        public bool CanChanglanleRiation { get; set; }
        public bool CanDelete { get; set; }
        public bool CanDiscontinue { get; set; }
        public bool CanPrint { get; set; }
        public bool CanRefill { get; set; }
        public bool CanSelect { get; set; }
        public bool CanShowPdr { get; set; }
        public string DrugDescription { get; set; }
        public bool HasStopDate { get; set; }
        /// <summary>
        /// InfoButtonData uses the nested type from GroupedPatientMedicationList, not the
        /// InfoButtonDto that RxHistoryMedicationDto uses, so values are not shared between the two
        /// without mapping.
        /// </summary>
        public GroupedPatientMedicationList.InfoButtonData InfoButtonData { get; set; }
        public bool IsActive { get; set; }
        public bool IsDeleted { get; set; }
        public bool IsHazardousDrug { get; set; }
        public bool IsHighRisk { get; set; }
        public bool IsMaintenanceDrugPastStopDate { get; set; }
        public bool IsPatientInput { get; set; }
        public string MedName { get; set; }
        public object Pharamacy { get; set; }
        public Guid ProviderId { get; set; }
        public string ProviderName { get; set; }
        public RxHistoryMedicationDto RelPatientMedication { get; set; }
        public string Status { get; set; }
        /// <summary>
        /// StopDate cannot be null, so a row without a stop date still carries a value
        /// (DateTime.MinValue by default); read it together with HasStopDate and StopDateString.
        /// </summary>
        public DateTime StopDate { get; set; }
        public string StopDateString { get; set; }
    }
}
