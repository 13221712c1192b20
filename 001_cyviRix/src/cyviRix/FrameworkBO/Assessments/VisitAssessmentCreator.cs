using System;
using System.Linq;
using cyviRix.Prm.BusinessObject;
using Neo.Core;

namespace cyviRix.FrameworkBO.Assessments
{
    /// <summary>Puts assessment forms on visits.</summary>
    public static class VisitAssessmentCreator
    {
        /// <summary>
        /// Carries a visit's assessment form forward to another visit: a copy of the form with its answers, dated on the
        /// target visit and placed after the forms already there. It is saved with the context.
        /// </summary>
        public static VisitAssessmentForm MoveForward(ObjectContext objectContext, VisitAssessmentForm source, Guid toVisitId)
        {
            var factory = new VisitAssessmentFormFactory(objectContext);
            var onVisit = factory.Find("VisitUid = {0}", toVisitId);
            var visit = new VisitFactory(objectContext).FindObject(toVisitId);

            var copy = factory.CreateObject();
            copy.VisitUid = toVisitId;
            copy.VisitDate = visit == null || NeoDate.IsNullOrEmpty(visit.VisitDate) ? DateTime.Now : visit.VisitDate.Value;
            copy.AssessmentFormUid = source.AssessmentFormUid;
            copy.GroupingUid = source.GroupingUid;
            copy.Name = source.Name;
            copy.Data = source.Data;
            copy.Text = source.Text;
            copy.DisplayOrder = onVisit.Where(f => f != copy).Select(f => f.DisplayOrder + 1).DefaultIfEmpty(0).Max();
            return copy;
        }
    }
}
