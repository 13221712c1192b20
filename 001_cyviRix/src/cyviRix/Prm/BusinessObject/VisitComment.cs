using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class VisitComment : EntityObject
    {
        public string DSTCommentHTML { get { return GetValue<string>(); } set { SetValue(value); } }
        public string PatientInstruction { get { return GetValue<string>(); } set { SetValue(value); } }
    }

    public class VisitCommentFactory : ObjectFactory<VisitComment>
    {
        public VisitCommentFactory(ObjectContext context) : base(context) { }
    }
}
