using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ViewSearchDrugsAndSigs : EntityObject
    {
    }

    public class ViewSearchDrugsAndSigsFactory : ObjectFactory<ViewSearchDrugsAndSigs>
    {
        public ViewSearchDrugsAndSigsFactory(ObjectContext context) : base(context) { }
    }
}
