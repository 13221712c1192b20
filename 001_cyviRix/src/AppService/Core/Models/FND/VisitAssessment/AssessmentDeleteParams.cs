using System;
using System.Collections.Generic;
using AppService.Core.Models.Users;

namespace AppService.Core.Models.FND.VisitAssessment
{
    public class AssessmentDeleteParams
    {
        public CurrentUser CurrentUser { get; set; }
        public IEnumerable<Guid> RestrictedVisitUids { get; set; }
        public Guid VisitAssessmentFormId { get; set; }
    }
}
