/*
 * Combines bar chart and pie chart details in one reply.
 */
namespace AppService.Core.Models.HomeDashboard.ProviderEAndM
{
    public class ProviderEAndMDto
    {
        public EAndMBarChartDetailDto BarChartDetails { get; set; }
        public EAndMPieChartDetailDto PieChartDetails { get; set; }
    }
}
