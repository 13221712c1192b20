/*
 * Holds one period of a fee schedule, with its dates, its parent schedule and the fee rows that
 * point to it, and finds the fee of one procedure among those rows.
 */
using System;
using System.Linq;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class FeeSchedulePeriod : EntityObject
    {
        public Guid FeeSchedulePeriodUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid FeeScheduleUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public DateTime EffectiveDate { get { return GetValue<DateTime>(); } set { SetValue(value); } }
        /// <summary>
        /// ExpirationDate may be null, unlike EffectiveDate, which always has a value.
        /// </summary>
        public DateTime? ExpirationDate { get { return GetValue<DateTime?>(); } set { SetValue(value); } }
        public FeeSchedule FeeSchedule { get { return GetRelatedObject<FeeSchedule>("FeeScheduleUid"); } set { SetRelatedObject("FeeScheduleUid", value); } }
        public IEntityObjectList<FeeScheduleFee> FeeScheduleFeeFeeSchedulePeriod { get { return GetRelatedObjects<FeeScheduleFee>("FeeSchedulePeriodUid"); } }

        /// <summary>The fee of the procedure in this period, or null.</summary>
        public FeeScheduleFee GetProcedureFeeScheduleFee(Guid procedureUid)
        {
            // Scans the period's fees in list order and returns the first whose ProcedureUid
            // matches, so if two fees share a procedure, only the first is seen.
            return FeeScheduleFeeFeeSchedulePeriod.FirstOrDefault(f => f.ProcedureUid == procedureUid);
        }
    }

    public class FeeSchedulePeriodFactory : ObjectFactory<FeeSchedulePeriod>
    {
        public FeeSchedulePeriodFactory(ObjectContext context) : base(context) { }
    }
}
