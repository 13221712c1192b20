/*
 * Pairs a SigwriterResultsDto prescription with VisitInfo, which is typed as object and so takes
 * any shape.
 */
namespace AppService.Core.Models.Medication
{
    public class StartChangeFromHistoryOnlyResponseDto
    {
        public SigwriterResultsDto Prescription { get; set; }
        public object VisitInfo { get; set; }
    }
}
