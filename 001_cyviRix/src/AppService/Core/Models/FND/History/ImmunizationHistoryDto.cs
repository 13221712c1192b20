using System;

namespace AppService.Core.Models.FND.History
{
    public class ImmunizationHistoryDto
    {
        public DateTime? AdministeredDateTime { get; set; }
        public bool CanDeleteFromHistory { get; set; }
        public object Contraindications { get; set; }
        public object DateOnVIS { get; set; }
        public object DateVISGiven { get; set; }
        public string ExpirationDate { get; set; }
        public ImmunizationHistoryTypes HistoryType { get; set; }
        public string ImmunizationHistoryId { get; set; }
        public string ImmzCompletionId { get; set; }
        public string ImmzHistorySourceId { get; set; }
        public string ImmzReactionId { get; set; }
        public string ImmzRefusalId { get; set; }
        public string Initials { get; set; }
        public object NDC11 { get; set; }
        public string Notes { get; set; }
        public Guid PatientId { get; set; }
        public object PatientRefused { get; set; }
        public object PrintedInLast24Hours { get; set; }
        public string TypeofVaccineId { get; set; }
        public string TypeofVaccineName { get; set; }
        public string VFCEligibilityId { get; set; }
        public string VISCode { get; set; }
        public string VaccineDose { get; set; }
        public string VaccineFundingSourceId { get; set; }
        public string VaccineId { get; set; }
        public string VaccineLotNo { get; set; }
        public string VaccineMfrId { get; set; }
        public string VaccineRouteId { get; set; }
        public string VaccineSiteId { get; set; }
        public string VaccineUnits { get; set; }
        public Guid VisitId { get; set; }
        public ImmzVisitProcedureDto VisitProcedure { get; set; }
    }
}
