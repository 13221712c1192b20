namespace AppService.Core.Models.HCCDisease
{
    public class HCCResultItemDto
    {
        public HCC_Dto ActiveHistory { get; set; }
        public string CategoryName { get; set; }
        public HCCResult CurrentYear { get; set; }
        public bool IsSuspected { get; set; }
        public string SuspectedDiagnosisId { get; set; }
    }
}
