namespace AppService.Core.Models.ValvivexAI
{
    public class SmartChartMedicationsDto : SmartChartActionBaseDto
    {
        /// <summary>The action's stored entry as JSON.</summary>
        public string Data { get; set; }
    }
}
