/*
 * Stores an assessment form's key, an AllowMulti flag and the form content as a string in Data,
 * with a factory bound to an ObjectContext.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class AssessmentForm : EntityObject
    {
        public Guid AssessmentFormUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public bool AllowMulti { get { return GetValue<bool>(); } set { SetValue(value); } }
        public string Data { get { return GetValue<string>(); } set { SetValue(value); } }
    }

    public class AssessmentFormFactory : ObjectFactory<AssessmentForm>
    {
        public AssessmentFormFactory(ObjectContext context) : base(context) { }
    }
}
