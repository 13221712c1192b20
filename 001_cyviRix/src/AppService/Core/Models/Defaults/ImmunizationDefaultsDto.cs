/*
 * Default entry values for one vaccine type, keyed by TypeofVaccineDefaultUid: lot number, dose,
 * units, dates, and optional ids for manufacturer, route, site, funding source and VFC
 * eligibility.
 */
using System;

namespace AppService.Core.Models.Defaults
{
    public class ImmunizationDefaultsDto
    {
        public DateTime? DateOnVIS { get; set; }
        /// <summary>
        /// ExpirationDate cannot be null, so an unset value reads as DateTime.MinValue, while an
        /// unset DateOnVIS reads as null.
        /// </summary>
        public DateTime ExpirationDate { get; set; }
        public Guid TypeofVaccineDefaultUid { get; set; }
        public Guid? TypeofVaccineId { get; set; }
        public Guid? VFCEligibilityId { get; set; }
        public string VaccineDose { get; set; }
        public Guid? VaccineFundingSourceId { get; set; }
        public string VaccineLotNo { get; set; }
        public Guid? VaccineMfrId { get; set; }
        public Guid? VaccineRouteId { get; set; }
        public Guid? VaccineSiteId { get; set; }
        public string VaccineUnits { get; set; }
    }
}
