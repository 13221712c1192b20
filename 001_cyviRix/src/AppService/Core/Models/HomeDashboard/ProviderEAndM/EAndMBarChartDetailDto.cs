using System.Collections.Generic;

namespace AppService.Core.Models.HomeDashboard.ProviderEAndM
{
    public class EAndMBarChartDetailDto
    {
        public List<EAndMBarChartDto> Details { get; set; }
    }
}
