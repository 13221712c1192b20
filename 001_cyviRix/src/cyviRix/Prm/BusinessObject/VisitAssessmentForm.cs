/*
 * Stores one assessment form filled in on a visit. It holds the form it is based on, its data and
 * text, display order and grouping, and who last changed it and when. AssessmentForm and
 * AssessmentFormUid work on the same AssessmentFormUid key, one as the related object and the
 * other as the raw Guid.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class VisitAssessmentForm : EntityObject
    {
        public AssessmentForm AssessmentForm { get { return GetRelatedObject<AssessmentForm>("AssessmentFormUid"); } set { SetRelatedObject("AssessmentFormUid", value); } }
        public Guid AssessmentFormUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string Data { get { return GetValue<string>(); } set { SetValue(value); } }
        /// <summary>
        /// DisplayOrder is a plain int, and nothing in this class keeps its values unique, so two
        /// forms may share one.
        /// </summary>
        public int DisplayOrder { get { return GetValue<int>(); } set { SetValue(value); } }
        public Guid GroupingUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid LastModifiedByUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public DateTime LastModifiedDate { get { return GetValue<DateTime>(); } set { SetValue(value); } }
        public string Name { get { return GetValue<string>(); } set { SetValue(value); } }
        public string Text { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid VisitAssessmentFormUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public DateTime VisitDate { get { return GetValue<DateTime>(); } set { SetValue(value); } }
        public Guid VisitUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
    }

    public class VisitAssessmentFormFactory : ObjectFactory<VisitAssessmentForm>
    {
        public VisitAssessmentFormFactory(ObjectContext context) : base(context) { }
    }
}
