namespace AppService.Core.Models.SSRS
{
    public class ReportControlsDto
    {
        public string Data { get; set; }
        public bool IsExcel { get; set; }
        public string UIConfigurationId { get; set; }
    }
}
