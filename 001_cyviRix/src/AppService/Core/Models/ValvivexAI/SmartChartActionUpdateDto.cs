namespace AppService.Core.Models.ValvivexAI
{
    public class SmartChartActionUpdateDto
    {
        public object Data { get; set; }
    }
}
