namespace AppService.Core.Models.ValvivexAI
{
    public class SmartChartStringDto : SmartChartActionBaseDto
    {
        /// <summary>The section's text as the AI returned it.</summary>
        public string Data { get; set; }
    }
}
