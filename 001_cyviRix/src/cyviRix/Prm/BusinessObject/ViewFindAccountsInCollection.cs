using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ViewFindAccountsInCollection : EntityObject
    {
    }

    public class ViewFindAccountsInCollectionFactory : ObjectFactory<ViewFindAccountsInCollection>
    {
        public ViewFindAccountsInCollectionFactory(ObjectContext context) : base(context) { }
    }
}
