using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class VisitAccess : EntityObject
    {
        public string User { get { return GetValue<string>(); } set { SetValue(value); } }
        public string UserGroup { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid UserGroupUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid UserUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
    }

    public class VisitAccessFactory : ObjectFactory<VisitAccess>
    {
        public VisitAccessFactory(ObjectContext context) : base(context) { }
    }
}
