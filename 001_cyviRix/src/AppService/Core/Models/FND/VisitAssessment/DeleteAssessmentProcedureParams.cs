using System;
using System.Collections.Generic;
using AppService.Core.Models.Users;

namespace AppService.Core.Models.FND.VisitAssessment
{
    public class DeleteAssessmentProcedureParams
    {
        public CurrentUser CurrentUser { get; set; }
        public Guid FormLayoutUid { get; set; }
        public IEnumerable<Guid> RestrictedVisitUids { get; set; }
        public object Visit { get; set; }
    }
}
