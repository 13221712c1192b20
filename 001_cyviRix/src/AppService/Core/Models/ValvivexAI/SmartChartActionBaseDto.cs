namespace AppService.Core.Models.ValvivexAI
{
    public class SmartChartActionBaseDto
    {
        public object Applied { get; set; }
        public object Changed { get; set; }
        public string SmartChartActionId { get; set; }
        public string SmartChartActionTypeId { get; set; }
    }
}
