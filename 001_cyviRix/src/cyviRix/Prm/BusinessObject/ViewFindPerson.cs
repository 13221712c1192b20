using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ViewFindPerson : EntityObject
    {
    }

    public class ViewFindPersonFactory : ObjectFactory<ViewFindPerson>
    {
        public ViewFindPersonFactory(ObjectContext context) : base(context) { }
    }
}
