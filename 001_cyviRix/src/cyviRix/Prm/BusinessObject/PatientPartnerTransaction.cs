/*
 * Records one payment-style transaction with an integration partner for a patient. It holds the
 * amount, payment method, reference number and the superbill and transaction keys, each as a plain
 * column.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class PatientPartnerTransaction : EntityObject
    {
        public Guid PatientPartnerTransactionUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        /// <summary>
        /// The decimal type keeps Amount exact in base ten, so sums of cents avoid binary rounding.
        /// </summary>
        public decimal Amount { get { return GetValue<decimal>(); } set { SetValue(value); } }
        public DateTime CreatedDateTime { get { return GetValue<DateTime>(); } set { SetValue(value); } }
        public Guid IntegrationPartnerUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public DateTime LastModifiedDate { get { return GetValue<DateTime>(); } set { SetValue(value); } }
        /// <summary>
        /// OriginalTransactionUid and TransactionUid are separate plain keys; nothing here checks
        /// that either refers to an existing row.
        /// </summary>
        public Guid OriginalTransactionUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid PatientUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string PaymentMethod { get { return GetValue<string>(); } set { SetValue(value); } }
        public string ReferenceNumber { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid SuperbillUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid TransactionUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
    }

    public class PatientPartnerTransactionFactory : ObjectFactory<PatientPartnerTransaction>
    {
        public PatientPartnerTransactionFactory(ObjectContext context) : base(context) { }
    }
}
