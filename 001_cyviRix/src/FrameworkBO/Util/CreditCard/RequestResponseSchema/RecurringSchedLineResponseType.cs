/*
 * One line of a recurring payment schedule. It holds the deposit and responsible party it relates
 * to; the holder, account, consent, merchant and transaction ids; the due date; and the amount,
 * payment number and schedule number. Tries, Period and RStatus are strings. OfTotalPayments is a
 * decimal rather than an int.
 */
using System;

namespace FrameworkBO.Util.CreditCard
{
    public class RecurringSchedLineResponseType
    {
        public string DepositReferenceNumber { get; set; }
        public string DepositUid { get; set; }
        public string RespPartyFirstName { get; set; }
        public string RespPartyLastName { get; set; }
        public int AcctHolderID { get; set; }
        public int AcctNo { get; set; }
        public int ConsentID { get; set; }
        public DateTime DueOn { get; set; }
        public int ID { get; set; }
        public string LastName { get; set; }
        public int MerchID { get; set; }
        public decimal OfTotalPayments { get; set; }
        public decimal PaymentAmt { get; set; }
        public int PaymentNum { get; set; }
        public string Period { get; set; }
        public string RPGUID { get; set; }
        public string RStatus { get; set; }
        public int SchedNum { get; set; }
        public string Tries { get; set; }
        public int TxID { get; set; }
    }
}
