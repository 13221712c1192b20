/*
 * Entity object holding a payer name and plan address fields as strings, plus an insurance link
 * reachable both as a uid and as the related AccountInsurance object.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ViewAccountPersonInsurancePlan : EntityObject
    {
        /// <summary>
        /// Reads and sets the related AccountInsurance through the "AccountInsuranceUid" key, the
        /// same name that the AccountInsuranceUid property below carries.
        /// </summary>
        public AccountInsurance AccountInsurance { get { return GetRelatedObject<AccountInsurance>("AccountInsuranceUid"); } set { SetRelatedObject("AccountInsuranceUid", value); } }
        public Guid AccountInsuranceUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string PayerName { get { return GetValue<string>(); } set { SetValue(value); } }
        public string PlanAddress1 { get { return GetValue<string>(); } set { SetValue(value); } }
        public string PlanCity { get { return GetValue<string>(); } set { SetValue(value); } }
        public string PlanState { get { return GetValue<string>(); } set { SetValue(value); } }
        public string PlanZip { get { return GetValue<string>(); } set { SetValue(value); } }
    }
}
