using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ViewFindVideoPersonContact : EntityObject
    {
        public bool JoinTelehealthCall { get { return GetValue<bool>(); } set { SetValue(value); } }
    }

    public class ViewFindVideoPersonContactFactory : ObjectFactory<ViewFindVideoPersonContact>
    {
        public ViewFindVideoPersonContactFactory(ObjectContext context) : base(context) { }
    }
}
