using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class SIGDetail : EntityObject
    {
        public int DisplayOrder { get { return GetValue<int>(); } set { SetValue(value); } }
    }

    public class SIGDetailFactory : ObjectFactory<SIGDetail>
    {
        public SIGDetailFactory(ObjectContext context) : base(context) { }
    }
}
