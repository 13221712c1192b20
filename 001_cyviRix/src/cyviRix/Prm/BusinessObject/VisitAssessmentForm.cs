using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class VisitAssessmentForm : EntityObject
    {
    }

    public class VisitAssessmentFormFactory : ObjectFactory<VisitAssessmentForm>
    {
        public VisitAssessmentFormFactory(ObjectContext context) : base(context) { }
    }
}
