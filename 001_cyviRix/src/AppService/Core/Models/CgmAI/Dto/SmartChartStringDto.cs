namespace AppService.Core.Models.CgmAI.Dto
{
    public class SmartChartStringDto
    {
    }
}
