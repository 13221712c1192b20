/*
 * Maps a transaction that distributes a deposit onto a superbill, carrying an amount, reference
 * number and notes, with a helper that creates one in a context.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class AR_Transaction : EntityObject
    {
        public string Notes { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid TransactionUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public decimal DistributionAmount { get { return GetValue<decimal>(); } set { SetValue(value); } }
        public string ReferenceNumber { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid SuperbillUid { get { return GetValue<Guid>(); } set { SetValue(value); } }

        public Guid DepositUid { get { return GetValue<Guid>(); } set { SetValue(value); } }

        /// <summary>A new (empty) distribution transaction of the deposit onto the superbill.</summary>
        public static AR_Transaction Create(ObjectContext context, Guid superbillUid, Guid depositUid)
        {
            // Only the two keys are set. Amount, reference and notes keep their defaults for the
            // caller to fill, and the object is saved only when the context is saved.
            AR_Transaction transaction = context.CreateObject<AR_Transaction>();
            transaction.SuperbillUid = superbillUid;
            transaction.DepositUid = depositUid;
            return transaction;
        }
    }
}
