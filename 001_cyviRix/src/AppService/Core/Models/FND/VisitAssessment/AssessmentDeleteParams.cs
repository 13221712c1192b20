/*
 * Inputs for deleting a visit assessment form: the current user, the form id, and a sequence of
 * restricted visit ids.
 */
using cyviRix.Framework.Context;
using System;
using System.Collections.Generic;

namespace AppService.Core.Models.FND.VisitAssessment
{
    public class AssessmentDeleteParams
    {
        public CurrentUserDto CurrentUser { get; set; }
        public IEnumerable<Guid> RestrictedVisitUids { get; set; }
        public Guid VisitAssessmentFormId { get; set; }
    }
}
