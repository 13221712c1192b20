/*
 * Tracks one health-maintenance rule for a patient: the rule it applies, whether it is due, its
 * due and past-due dates, and when and by whom it was last performed. All values are stored
 * columns, passed through GetValue and SetValue without any computation.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class PatientHMRule : EntityObject
    {
        public Guid PatientHMRuleUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        /// <summary>
        /// IsDue is a stored column, not computed from DueDate or PastDueDate, so it is only as
        /// current as the last write.
        /// </summary>
        public bool IsDue { get { return GetValue<bool>(); } set { SetValue(value); } }
        public DateTime DueDate { get { return GetValue<DateTime>(); } set { SetValue(value); } }
        public ListHMRule HMRule { get { return GetRelatedObject<ListHMRule>("HMRuleUid"); } set { SetRelatedObject("HMRuleUid", value); } }
        public Guid HMRuleUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public bool Inactive { get { return GetValue<bool>(); } set { SetValue(value); } }
        public DateTime? LastPerformDate { get { return GetValue<DateTime?>(); } set { SetValue(value); } }
        public Provider LastPerformProvider { get { return GetRelatedObject<Provider>("LastPerformProviderUid"); } set { SetRelatedObject("LastPerformProviderUid", value); } }
        /// <summary>
        /// This is nullable, so a rule that was never performed can have no provider;
        /// LastPerformDate is nullable for the same case.
        /// </summary>
        public Guid? LastPerformProviderUid { get { return GetValue<Guid?>(); } set { SetValue(value); } }
        public DateTime? PastDueDate { get { return GetValue<DateTime?>(); } set { SetValue(value); } }
    }

    public class PatientHMRuleFactory : ObjectFactory<PatientHMRule>
    {
        public PatientHMRuleFactory(ObjectContext context) : base(context) { }
    }
}
