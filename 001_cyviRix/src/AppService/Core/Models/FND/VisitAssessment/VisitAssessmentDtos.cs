namespace AppService.Core.Models.FND.VisitAssessment
{
    public class VisitAssessmentDtos
    {
        public object VisitAssessmentsDto { get; set; }
    }
}
