/*
 * Entity object pairing an integer ClassID with a Name, plus a factory over an ObjectContext for
 * lookups.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ViewFindDrugClass : EntityObject
    {
        public int ClassID { get { return GetValue<int>(); } set { SetValue(value); } }
        public string Name { get { return GetValue<string>(); } set { SetValue(value); } }
    }

    public class ViewFindDrugClassFactory : ObjectFactory<ViewFindDrugClass>
    {
        public ViewFindDrugClassFactory(ObjectContext context) : base(context) { }
    }
}
