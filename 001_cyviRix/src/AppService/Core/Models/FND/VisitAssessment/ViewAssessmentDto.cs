/*
 * An assessment rendered as HTML, with its name, assessment id and visit id.
 */
using System;

namespace AppService.Core.Models.FND.VisitAssessment
{
    public class ViewAssessmentDto
    {
        public string DocumentHtml { get; set; }
        public string Name { get; set; }
        public Guid VisitAssessmentId { get; set; }
        public Guid VisitId { get; set; }
    }
}
