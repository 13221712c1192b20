/*
 * Links a person to an employer with a department, employment status, occupation and industry,
 * each given as a Guid plus a display name, and start and end dates with DisplayOrder.
 */
using System;
using AppService.Core.Models.Common;

namespace AppService.Core.Models.FindControl
{
    public class FcPersonEmployerDto
    {
        public string Department { get; set; }
        public int DisplayOrder { get; set; }
        public string EmployerName { get; set; }
        public Guid EmployerUid { get; set; }
        public string EmploymentStatusName { get; set; }
        public Guid EmploymentStatusUid { get; set; }
        /// <summary>
        /// StartDate and EndDate are not nullable, so an unset date holds DateTime.MinValue; the
        /// TimeFrameTypeDto fuzzy dates sit beside them.
        /// </summary>
        public DateTime EndDate { get; set; }
        public TimeFrameTypeDto EndFuzzyDate { get; set; }
        public string IndustryName { get; set; }
        public Guid IndustryUid { get; set; }
        public string OccupationName { get; set; }
        public Guid OccupationUid { get; set; }
        public string PersonName { get; set; }
        public Guid PersonUid { get; set; }
        public DateTime StartDate { get; set; }
        public TimeFrameTypeDto StartFuzzyDate { get; set; }
    }
}
