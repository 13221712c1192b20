using System;
using Neo.Core;

namespace cyviRix.Prm.BusinessObject.NonEntityObjects.Financials
{
    /// <summary>
    /// The policy a superbill's ledger sync follows (Superbill.LedgerSyncHelper): whether a completed batch may be
    /// uncompleted, payments reassigned and charges reversed, which batch takes reversals, and whether insurance changes
    /// are synced.
    /// </summary>
    public abstract class LedgerSyncHelper
    {
        readonly bool batchAutoUncomplete;

        protected LedgerSyncHelper(bool allowBatchAutoUncomplete)
        {
            batchAutoUncomplete = allowBatchAutoUncomplete;
        }

        /// <summary>Whether a completed batch may be uncompleted to post to it (as given to the constructor).</summary>
        protected virtual bool allowBatchAutoUncomplete { get { return batchAutoUncomplete; } }

        protected abstract bool allowPaymentReassignment(Guid superbillUid);

        protected abstract bool allowReversal();

        /// <summary>The batch that takes reversals.</summary>
        protected abstract Guid getReversalArBatchUid(ObjectContext objectContextContainingBatch);

        protected abstract bool syncInsuranceChanges();
    }
}
