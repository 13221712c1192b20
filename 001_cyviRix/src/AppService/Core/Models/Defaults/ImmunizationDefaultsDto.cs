using System;

namespace AppService.Core.Models.Defaults
{
    public class ImmunizationDefaultsDto
    {
        public object DateOnVIS { get; set; }
        public string ExpirationDate { get; set; }
        public Guid TypeofVaccineDefaultUid { get; set; }
        public string TypeofVaccineId { get; set; }
        public string VFCEligibilityId { get; set; }
        public object VaccineDose { get; set; }
        public string VaccineFundingSourceId { get; set; }
        public object VaccineLotNo { get; set; }
        public string VaccineMfrId { get; set; }
        public string VaccineRouteId { get; set; }
        public string VaccineSiteId { get; set; }
        public string VaccineUnits { get; set; }
    }
}
