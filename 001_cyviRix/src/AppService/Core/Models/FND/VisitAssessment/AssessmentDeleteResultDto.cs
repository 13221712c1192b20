/*
 * Reports a delete outcome: whether assessment, procedure and vaccine were deleted, error and
 * warning lists, and an overall NormalizedSeverityLevel; the lists have no initializer, so they
 * start null.
 */
using System.Collections.Generic;
using AppService.Core.Models.Medication;

namespace AppService.Core.Models.FND.VisitAssessment
{
    public class AssessmentDeleteResultDto
    {
        public bool AssessmentDeleted { get; set; }
        public List<string> Errors { get; set; }
        public NormalizedSeverityLevel OverallSeverityLevel { get; set; }
        public bool ProcedureDeleted { get; set; }
        public bool VaccineDeleted { get; set; }
        public List<string> Warnings { get; set; }
    }
}
