using System;

namespace cyviRix.Prm.BusinessObject.NonEntityObjects.Financials
{
    /// <summary>A ledger change needs a batch that is complete or closed.</summary>
    public class AR_LedgerBatchCompleteOrClosedException : Exception
    {
        public AR_LedgerBatchCompleteOrClosedException(string arBatchName)
            : base(string.Format("The batch {0} is complete or closed.", arBatchName))
        {
            ArBatchName = arBatchName;
        }

        /// <summary>The name of the batch.</summary>
        public string ArBatchName { get; private set; }
    }
}
