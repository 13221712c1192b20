/*
 * One medication entry in the history view, keyed by its patient and visit medication ids:
 * description, sig text and structured sig, status and stop-date text, provider, pharmacy, per-row
 * permission flags, and risk and state flags.
 */
using System;

namespace AppService.Core.Models.FNC.Rx
{
    public class RxHistoryMedicationDto
    {
        public class PharmacyInfo
        {
        }

        /// <summary>
        /// Carries drug identifiers for the sig: the drug name, NDC, RXNORMCode, and the med id in
        /// two forms.
        /// </summary>
        public class MedicationSig
        {
            public string DrugName { get; set; }
            public string FDB_MEDID { get; set; }
            /// <summary>
            /// Nothing here keeps the string FDB_MEDID and the int FdbMedId in step; each must be
            /// set on its own.
            /// </summary>
            public int FdbMedId { get; set; }
            public string NDC { get; set; }
            public string RXNORMCode { get; set; }
        }

        public bool CanChanglanleRiation { get; set; }
        public bool CanDelete { get; set; }
        public bool CanDiscontinue { get; set; }
        public bool CanPrint { get; set; }
        public bool CanRefill { get; set; }
        public bool CanSelect { get; set; }
        public bool CanShowPdr { get; set; }
        public string Description { get; set; }
        public bool HasStopDate { get; set; }
        public InfoButtonDto InfoButtonData { get; set; }
        public bool IsActive { get; set; }
        public bool IsDeleted { get; set; }
        public bool IsDiscontinued { get; set; }
        public bool IsHazardousDrug { get; set; }
        public bool IsHighRisk { get; set; }
        public bool IsMaintenanceAfterStopDate { get; set; }
        public bool IsPatientInput { get; set; }
        public RxHistoryMedicationDto.MedicationSig MedicationSIG { get; set; }
        public object Pharmacy { get; set; }
        /// <summary>
        /// ProviderId is a string here but a Guid on PmlPatientMedication, so copying between the
        /// two needs a parse or a ToString.
        /// </summary>
        public string ProviderId { get; set; }
        public string ProviderName { get; set; }
        public Guid RelPatientMedicationUid { get; set; }
        public Guid RelVisitMedicationUid { get; set; }
        public string Sig { get; set; }
        public string StatusText { get; set; }
        /// <summary>
        /// StopDate cannot be null, so it holds DateTime.MinValue when unset; HasStopDate and
        /// StopDateDescription travel with it.
        /// </summary>
        public DateTime StopDate { get; set; }
        public string StopDateDescription { get; set; }
    }
}
