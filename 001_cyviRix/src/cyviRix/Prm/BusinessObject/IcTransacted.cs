/*
 * Holds one transacted record: the API name, whether and when it was transmitted, a filter reason,
 * a delete flag and a reviewed time, plus a factory.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class IcTransacted : EntityObject
    {
        public string FilterReason { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid IcTransactedUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string InteliChartApiName { get { return GetValue<string>(); } set { SetValue(value); } }
        /// <summary>
        /// SuccessfulTransmission is non-nullable while Reviewed is nullable, so only Reviewed can
        /// show that no time is set.
        /// </summary>
        public DateTime SuccessfulTransmission { get { return GetValue<DateTime>(); } set { SetValue(value); } }
        public bool Transmitted { get { return GetValue<bool>(); } set { SetValue(value); } }
        public bool DeleteSent { get { return GetValue<bool>(); } set { SetValue(value); } }
        public DateTime? Reviewed { get { return GetValue<DateTime?>(); } set { SetValue(value); } }
    }

    public class IcTransactedFactory : ObjectFactory<IcTransacted>
    {
        public IcTransactedFactory(ObjectContext context) : base(context) { }
    }
}
