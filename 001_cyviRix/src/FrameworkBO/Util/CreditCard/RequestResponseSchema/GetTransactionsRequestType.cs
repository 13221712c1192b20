/*
 * Search filters for transactions: consent and merchant ids, a created-on window, account-holder
 * names, and status and type names. A flag limits results to transactions without matching
 * deposits. Unset ids read as zero and unset dates as DateTime.MinValue.
 */
using System;

namespace FrameworkBO.Util.CreditCard
{
    public class GetTransactionsRequestType
    {
        public int ConsentId { get; set; }
        public DateTime CreatedOnBegin { get; set; }
        public DateTime CreatedOnEnd { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public int MerchantId { get; set; }
        public bool OnlyIncludeTransactionsWithoutMatchingDralanoDeposits { get; set; }
        public string TxStatusName { get; set; }
        public string TxTypeName { get; set; }
    }
}
