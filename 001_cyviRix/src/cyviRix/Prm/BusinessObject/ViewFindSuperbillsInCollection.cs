using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ViewFindSuperbillsInCollection : EntityObject
    {
    }

    public class ViewFindSuperbillsInCollectionFactory : ObjectFactory<ViewFindSuperbillsInCollection>
    {
        public ViewFindSuperbillsInCollectionFactory(ObjectContext context) : base(context) { }
    }
}
