/*
 * One report row: a category name, details for the current year and for active history, and a
 * suspected flag with its diagnosis Guid.
 */
namespace AppService.Core.Models.HCCDisease
{
    public class HCCResultItemDto
    {
        public HCCResultDetailDto ActiveHistory { get; set; }
        public string CategoryName { get; set; }
        public HCCResultDetailDto CurrentYear { get; set; }
        public bool IsSuspected { get; set; }
        public System.Guid SuspectedDiagnosisId { get; set; }
    }
}
