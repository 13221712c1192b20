/*
 * Holds the list of pie chart slices.
 */
using System.Collections.Generic;

namespace AppService.Core.Models.HomeDashboard.ProviderEAndM
{
    public class EAndMPieChartDetailDto
    {
        public List<EAndMPieChartDto> Details { get; set; }
    }
}
