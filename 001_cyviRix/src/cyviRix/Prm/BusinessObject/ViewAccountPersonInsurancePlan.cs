using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ViewAccountPersonInsurancePlan : EntityObject
    {
        public string AccountInsurance { get { return GetValue<string>(); } set { SetValue(value); } }
        public string PayerName { get { return GetValue<string>(); } set { SetValue(value); } }
        public string PlanAddress1 { get { return GetValue<string>(); } set { SetValue(value); } }
        public string PlanCity { get { return GetValue<string>(); } set { SetValue(value); } }
        public string PlanState { get { return GetValue<string>(); } set { SetValue(value); } }
        public string PlanZip { get { return GetValue<string>(); } set { SetValue(value); } }
    }
}
