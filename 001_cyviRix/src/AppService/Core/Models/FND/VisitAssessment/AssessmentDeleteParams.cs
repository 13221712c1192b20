using System;
using System.Collections.Generic;
using AppService.Core.Models.Users;

namespace AppService.Core.Models.FND.VisitAssessment
{
    public class AssessmentDeleteParams
    {
        public CurrentUser CurrentUser { get; set; }
        public List<Guid> RestrictedVisitUids { get; set; }
        public Guid VisitAssessmentFormId { get; set; }
    }
}
