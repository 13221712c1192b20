using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class Deposit : EntityObject
    {
        public decimal Amount { get { return GetValue<decimal>(); } set { SetValue(value); } }
        public Guid AppointmentUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public IEntityObjectList<AR_LedgerDetail> AR_LedgerDetailDeposit { get { return GetRelatedObjects<AR_LedgerDetail>("DepositUid"); } }
        public ARBatch ARBatch { get { return GetRelatedObject<ARBatch>("ARBatchUid"); } set { SetRelatedObject("ARBatchUid", value); } }
        public Guid ARBatchUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string Comment { get { return GetValue<string>(); } set { SetValue(value); } }
        public DateTime DepositDate { get { return GetValue<DateTime>(); } set { SetValue(value); } }
        public ListDepositMacro DepositMacro { get { return GetRelatedObject<ListDepositMacro>("DepositMacroUid"); } set { SetRelatedObject("DepositMacroUid", value); } }
        public Guid DepositMacroUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid DepositUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid PaymentTypeUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string ReferenceNumber { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid ReplicationAppointmentUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid ResponsiblePartyUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid TargetFinancialCenterUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid WhoPaidInsuranceCarrierUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid WhoPaidPersonUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
    }

    public class DepositFactory : ObjectFactory<Deposit>
    {
        public DepositFactory(ObjectContext context) : base(context) { }
    }
}
