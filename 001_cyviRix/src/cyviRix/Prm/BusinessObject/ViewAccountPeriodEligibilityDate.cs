using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ViewAccountPeriodEligibilityDate : EntityObject
    {
        public string EligibilityStatus { get { return GetValue<string>(); } set { SetValue(value); } }
    }
}
