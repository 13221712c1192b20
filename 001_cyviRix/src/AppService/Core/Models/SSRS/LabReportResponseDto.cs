namespace AppService.Core.Models.SSRS
{
    public class LabReportResponseDto
    {
        public string Content { get; set; }
        public string LaboratoryName { get; set; }
    }
}
