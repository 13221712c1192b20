using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ViewFindNDC : EntityObject
    {
    }

    public class ViewFindNDCFactory : ObjectFactory<ViewFindNDC>
    {
        public ViewFindNDCFactory(ObjectContext context) : base(context) { }
    }
}
