/*
 * One medication offered for discontinue or cancel: drug name and description, the two permission
 * flags with their error lists, a reason id and comment, start and stop dates, pharmacy, provider,
 * supervisor, service site, and whether cancel is preselected.
 */
using System;
using System.Collections.Generic;

namespace AppService.Core.Models.FNC.Rx
{
    public class RxHistoryDiscontinueCancelItemDto
    {
        public bool CanCancelMedication { get; set; }
        public bool CanDiscontinulanleRiation { get; set; }
        public List<string> CancelMedicationErrors { get; set; }
        public bool CancelMedicationIsSelectedByDefault { get; set; }
        public string Description { get; set; }
        public string DiscontinueReasonComment { get; set; }
        /// <summary>
        /// DiscontinueReasonId cannot be null, so when unset it is Guid.Empty, unlike the nullable
        /// provider, pharmacy, supervisor and site ids below.
        /// </summary>
        public Guid DiscontinueReasonId { get; set; }
        public List<string> DiscontinulanleRiationErrors { get; set; }
        public string DrugName { get; set; }
        public bool IsDrugOnPatientAllergyList { get; set; }
        public bool IsFutureStartDate { get; set; }
        /// <summary>
        /// Pharmacy holds the full record while PharmacyId holds only a key; nothing in this type
        /// keeps the two in step.
        /// </summary>
        public AppService.Core.Models.Common.PharmacyDto Pharmacy { get; set; }
        public Guid? PharmacyId { get; set; }
        public Guid? ProviderId { get; set; }
        public Guid RelPatientMedicationId { get; set; }
        public Guid? ServiceSiteId { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime StopDate { get; set; }
        public Guid? SupervisingProviderId { get; set; }
    }
}
