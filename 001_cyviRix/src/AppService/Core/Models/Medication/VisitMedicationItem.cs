/*
 * A visit medication row with permission flags for editing, deleting and changing the pharmacy,
 * plus its description, pharmacy and related medication data.
 */
using System;
using AppService.Core.Models.Patients;

namespace AppService.Core.Models.Medication
{
    public class VisitMedicationItem
    {
        /// <summary>
        /// Has both a PharmacyId and a PharmacyUid, plus a master pharmacy header record.
        /// </summary>
        public class PharmacyItem
        {
            public string Address { get; set; }
            public PatientHeaderPharmacyDto MasterPharmacy { get; set; }
            public string Name { get; set; }
            public Guid PharmacyId { get; set; }
            public Guid PharmacyUid { get; set; }
        }

        public bool CanChangePharmacy { get; set; }
        public bool CanDelete { get; set; }
        public bool CanEdit { get; set; }
        public string Description { get; set; }
        public bool HasPharmacy { get; set; }
        public object InfoButtonData { get; set; }
        public bool IsDeleted { get; set; }
        /// <summary>
        /// MedicationDays and RefillQuantity are shorts, so each holds at most 32767.
        /// </summary>
        public short MedicationDays { get; set; }
        /// <summary>
        /// Typed object, as are InfoButtonData and RelVisitMedication, so any shape serializes
        /// through them.
        /// </summary>
        public object Pharmacy { get; set; }
        public short RefillQuantity { get; set; }
        public object RelVisitMedication { get; set; }
    }
}
