/*
 * Wraps the historical assessment list, which has no initializer and starts null.
 */
using System.Collections.Generic;

namespace AppService.Core.Models.FND.VisitAssessment
{
    public class HistoricalVisitAssessmentDtos
    {
        public List<HistoricalVisitAssessmentDto> HistoricalVisitAssessmentsDto { get; set; }
    }
}
