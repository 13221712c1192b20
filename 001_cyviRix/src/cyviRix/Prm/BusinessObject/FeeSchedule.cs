using System;
using System.Linq;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class FeeSchedule : EntityObject
    {
        public Guid FeeScheduleUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public IEntityObjectList<FeeSchedulePeriod> FeeSchedulePeriodFeeSchedule { get { return GetRelatedObjects<FeeSchedulePeriod>("FeeScheduleUid"); } }

        /// <summary>
        /// The period covering the dates of the plan's amount-allowed fee schedule (the carrier's when the plan has none);
        /// <paramref name="relatedInsuranceUid"/> is the uid of the plan or carrier the schedule came from.
        /// </summary>
        public static FeeSchedulePeriod GetAllowedSchedulePeriod(InsurancePlan plan, DateTime fromDate, DateTime toDate, out string relatedInsuranceUid)
        {
            relatedInsuranceUid = null;
            if (plan == null)
                return null;
            Guid? scheduleUid = plan.AmountAllowedFeeScheduleUid;
            Guid relatedUid = plan.InsurancePlanUid;
            if (scheduleUid == null && plan.InsuranceCarrier != null)
            {
                scheduleUid = plan.InsuranceCarrier.AmountAllowedFeeScheduleUid;
                relatedUid = plan.InsuranceCarrierUid;
            }
            if (scheduleUid == null)
                return null;
            relatedInsuranceUid = relatedUid.ToString();
            return new FeeSchedulePeriodFactory(plan.Context).Find("FeeScheduleUid = {0}", scheduleUid.Value)
                .FirstOrDefault(p => p.EffectiveDate.Date <= fromDate.Date && (p.ExpirationDate == null || toDate.Date <= p.ExpirationDate.Value.Date));
        }
    }

    public class FeeScheduleFactory : ObjectFactory<FeeSchedule>
    {
        public FeeScheduleFactory(ObjectContext context) : base(context) { }
    }
}
