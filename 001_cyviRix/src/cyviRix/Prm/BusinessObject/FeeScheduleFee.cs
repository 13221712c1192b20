using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class FeeScheduleFee : EntityObject
    {
        public bool UseBillTimeRule { get { return GetValue<bool>(); } set { SetValue(value); } }
    }
}
