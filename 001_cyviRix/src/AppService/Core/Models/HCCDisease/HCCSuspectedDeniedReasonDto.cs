/*
 * Pairs a suspected diagnosis Guid with the reason it was denied.
 */
namespace AppService.Core.Models.HCCDisease
{
    public class HCCSuspectedDeniedReasonDto
    {
        public string DeniedReason { get; set; }
        public System.Guid SuspectedDiagnosisId { get; set; }
    }
}
