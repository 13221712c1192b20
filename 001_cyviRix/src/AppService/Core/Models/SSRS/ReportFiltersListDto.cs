namespace AppService.Core.Models.SSRS
{
    public class ReportFiltersListDto
    {
        public object Filters { get; set; }
    }
}
