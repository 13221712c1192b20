/*
 * Holds bar chart data plus billing details: the chart series, care management logs, logged
 * minutes, an approval flag and a set of program flags.
 */
using System.Collections.Generic;

namespace AppService.Core.Models.HomeDashboard.ProviderEAndM
{
    public class EAndMBarChartDetailDto
    {
        public string BillingProvider { get; set; }
        public List<CareManagementLogDto> CareManagementLogs { get; set; }
        public string ComplexDecisionMaking { get; set; }
        public List<EAndMBarChartDto> Details { get; set; }
        public bool IsBHIGeneral { get; set; }
        public bool IsBhi { get; set; }
        public bool IsBhiCocm { get; set; }
        public bool IsCcm { get; set; }
        public bool IsCpo { get; set; }
        public bool IsGuideTier { get; set; }
        /// <summary>
        /// Kept as a string, so it has to be parsed before any arithmetic.
        /// </summary>
        public string LoggedMinutes { get; set; }
        public bool MinutesApproved { get; set; }
    }
}
