/*
 * Holds one calendar with its external id, name, notes, status flags, modification time and
 * optional default service site and provider.
 */
using System;

namespace FrameworkBO.Server.InteliChart.Models
{
    public class ListCalendar_OutOfDate_DTO
    {
        public Guid CalendarUid { get; set; }
        public string ExternalID { get; set; }
        public string Name { get; set; }
        public string Notes { get; set; }
        public bool Inactive { get; set; }
        public bool AllowPatientRequest { get; set; }
        public DateTime LastModifiedDate { get; set; }
        /// <summary>
        /// Both defaults are nullable, so a calendar with no default site or provider carries null.
        /// </summary>
        public Guid? DefaultServiceSiteUid { get; set; }
        public Guid? DefaultProviderUid { get; set; }
        public bool DisplayProviderName { get; set; }

    }
}
