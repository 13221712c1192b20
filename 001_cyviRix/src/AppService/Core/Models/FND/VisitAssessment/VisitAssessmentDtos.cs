/*
 * Wraps assessments in a list that starts empty, so it is never null on construction.
 */
namespace AppService.Core.Models.FND.VisitAssessment
{
    public class VisitAssessmentDtos
    {
        public System.Collections.Generic.List<VisitAssessmentDto> VisitAssessmentsDto { get; set; } = new System.Collections.Generic.List<VisitAssessmentDto>();
    }
}
