namespace AppService.Core.Models.ValvivexAI
{
    public class SmartChartActionUpdateDto
    {
        public cast Data { get; set; }
    }
}
