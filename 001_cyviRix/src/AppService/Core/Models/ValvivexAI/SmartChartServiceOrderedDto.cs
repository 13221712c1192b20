namespace AppService.Core.Models.ValvivexAI
{
    public class SmartChartServiceOrderedDto : SmartChartActionBaseDto
    {
        /// <summary>The action's stored entry as JSON.</summary>
        public string Data { get; set; }
    }
}
