/*
 * Response returning matched transaction log rows with a NumRecords count.
 */
using System;

namespace FrameworkBO.Util.CreditCard
{
    public class GetTransactionsResponseType
    {
        public int NumRecords { get; set; }
        public TransactionLogResponseType[] TransactionLog { get; set; }
    }
}
