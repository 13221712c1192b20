/*
 * Inputs for deleting an assessment procedure: the current user, the visit, the form layout id,
 * and a sequence of restricted visit ids.
 */
using cyviRix.Framework.Context;
using System;
using System.Collections.Generic;
using cyviRix.Prm.BusinessObject;

namespace AppService.Core.Models.FND.VisitAssessment
{
    public class DeleteAssessmentProcedureParams
    {
        public CurrentUserDto CurrentUser { get; set; }
        public Guid FormLayoutUid { get; set; }
        public IEnumerable<Guid> RestrictedVisitUids { get; set; }
        public Visit Visit { get; set; }
    }
}
