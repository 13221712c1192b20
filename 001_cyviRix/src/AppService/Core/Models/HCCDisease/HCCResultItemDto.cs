namespace AppService.Core.Models.HCCDisease
{
    public class HCCResultItemDto
    {
        public HCCResult ActiveHistory { get; set; }
        public string CategoryName { get; set; }
        public HCCResult CurrentYear { get; set; }
        public bool IsSuspected { get; set; }
        public string SuspectedDiagnosisId { get; set; }
    }
}
