using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ViewFindDrugClass : EntityObject
    {
    }

    public class ViewFindDrugClassFactory : ObjectFactory<ViewFindDrugClass>
    {
        public ViewFindDrugClassFactory(ObjectContext context) : base(context) { }
    }
}
