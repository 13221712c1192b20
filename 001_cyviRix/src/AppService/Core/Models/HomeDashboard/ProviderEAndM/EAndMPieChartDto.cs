/*
 * One pie slice: a label, a color and an int value.
 */
namespace AppService.Core.Models.HomeDashboard.ProviderEAndM
{
    public class EAndMPieChartDto
    {
        public string Color { get; set; }
        public string Label { get; set; }
        public int Value { get; set; }
    }
}
