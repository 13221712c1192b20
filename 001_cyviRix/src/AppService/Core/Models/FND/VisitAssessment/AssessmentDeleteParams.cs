using System;
using System.Collections.Generic;

namespace AppService.Core.Models.FND.VisitAssessment
{
    public class AssessmentDeleteParams
    {
        public Guid CurrentUser { get; set; }
        public IEnumerable<Guid> RestrictedVisitUids { get; set; }
        public Guid VisitAssessmentFormId { get; set; }
    }
}
