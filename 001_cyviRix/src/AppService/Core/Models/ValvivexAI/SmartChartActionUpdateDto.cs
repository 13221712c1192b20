/*
 * Carries an update to a chart action as one string.
 */
namespace AppService.Core.Models.ValvivexAI
{
    public class SmartChartActionUpdateDto
    {
        public string Data { get; set; }
    }
}
