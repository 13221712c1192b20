/*
 * Entity object exposing a single integer EligibilityStatus through GetValue and SetValue.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ViewAccountPeriodEligibilityDate : EntityObject
    {
        public int EligibilityStatus { get { return GetValue<int>(); } set { SetValue(value); } }
    }
}
