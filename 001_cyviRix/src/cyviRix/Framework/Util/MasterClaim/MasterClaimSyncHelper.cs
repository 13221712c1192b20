/*
 * Ledger sync rules for a master claim run: no payment reassignment and no reversals, insurance
 * changes are synced, any reversal batch is the run's AR batch, and batch auto-uncomplete follows
 * the constructor flag.
 */
using System;
using cyviRix.Prm.BusinessObject.NonEntityObjects.Financials;
using Neo.Core;

namespace cyviRix.Framework.Util.MasterClaim
{
    internal class MasterClaimSyncHelper : LedgerSyncHelper
    {

        public MasterClaimSyncHelper(Guid arBatchUid, bool allowBatchAutoUncomplete)
            : base(false)
        {
            _arBatchUid = arBatchUid;
            _allowBatchAutoUncomplete = allowBatchAutoUncomplete;
        }



        private bool _allowBatchAutoUncomplete;
        protected override bool allowBatchAutoUncomplete
        {
            get
            {
                return _allowBatchAutoUncomplete;
            }
        }

        protected override bool allowPaymentReassignment(Guid superbillUid)
        {
            return false;
        }

        protected override bool allowReversal()
        {
            return false;
        }

        private Guid _arBatchUid;
        /// <summary>
        /// Returns the run's AR batch whatever context is passed in.
        /// </summary>
        protected override Guid getReversalArBatchUid(ObjectContext objectContextContainingBatch )
        {
            return _arBatchUid;
        }

        protected override bool syncInsuranceChanges()
        {
            return true;
        }
    }
}
