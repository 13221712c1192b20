namespace AppService.Core.Models.SSRS
{
    /// <summary>One filter value a client sends with a report request; Value is the JSON the control posted.</summary>
    public class ReportFilterDto
    {
        public string ControlId { get; set; }
        public string ControlType { get; set; }
        public string Name { get; set; }
        public dynamic Value { get; set; }
    }
}
