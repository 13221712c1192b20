/*
 * Carries one immunization history record for a patient and visit: vaccine, type, lot,
 * manufacturer, route, site, dose and units, VIS dates and code, funding and eligibility ids,
 * reaction, refusal and completion ids, contraindication entries as ImmzCPIIDto, and the linked
 * visit procedure. HistoryType tags the record as Administered, Historical, Manual or None.
 */
using System;

namespace AppService.Core.Models.FND.History
{
    public class ImmunizationHistoryDto
    {
        public DateTime? AdministeredDateTime { get; set; }
        public bool CanDeleteFromHistory { get; set; }
        public System.Collections.Generic.List<ImmzCPIIDto> Contraindications { get; set; }
        public DateTime? DateOnVIS { get; set; }
        public DateTime? DateVISGiven { get; set; }
        /// <summary>
        /// ExpirationDate is the only non-nullable date here, so an unset value is
        /// DateTime.MinValue rather than null.
        /// </summary>
        public DateTime ExpirationDate { get; set; }
        public ImmunizationHistoryTypes HistoryType { get; set; }
        public Guid? ImmunizationHistoryId { get; set; }
        public Guid? ImmzCompletionId { get; set; }
        public Guid? ImmzHistorySourceId { get; set; }
        public Guid? ImmzReactionId { get; set; }
        public Guid? ImmzRefusalId { get; set; }
        public string Initials { get; set; }
        public string NDC11 { get; set; }
        public string Notes { get; set; }
        public Guid PatientId { get; set; }
        public bool PatientRefused { get; set; }
        /// <summary>
        /// Typed object, unlike the bool of the same name on ImmunizationHistoryDeleteDto, so no
        /// shape is fixed here.
        /// </summary>
        public object PrintedInLast24Hours { get; set; }
        public Guid? TypeofVaccineId { get; set; }
        public string TypeofVaccineName { get; set; }
        public Guid? VFCEligibilityId { get; set; }
        public string VISCode { get; set; }
        public string VaccineDose { get; set; }
        public Guid? VaccineFundingSourceId { get; set; }
        public Guid? VaccineId { get; set; }
        public string VaccineLotNo { get; set; }
        public Guid? VaccineMfrId { get; set; }
        public Guid? VaccineRouteId { get; set; }
        public Guid? VaccineSiteId { get; set; }
        public string VaccineUnits { get; set; }
        public Guid VisitId { get; set; }
        public ImmzVisitProcedureDto VisitProcedure { get; set; }
    }
}
