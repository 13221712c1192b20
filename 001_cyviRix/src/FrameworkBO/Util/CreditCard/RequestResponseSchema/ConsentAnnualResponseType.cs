/*
 * One annual consent record: party and holder names, AcctNo, AuthTxID, customer ids, lifetime and
 * per-charge limits, NumDays, merchant, service text and date span.
 * GetConsentAnnualQueryResponseType holds arrays of it.
 */
using System;

namespace FrameworkBO.Util.CreditCard
{
    public class ConsentAnnualResponseType
    {
        public string RespPartyFirstName { get; set; }
        public string RespPartyLastName { get; set; }
        public string AcctHolderFirstName { get; set; }
        public int AcctHolderID { get; set; }
        public string AcctHolderLastName { get; set; }
        public int AcctNo { get; set; }
        public int AuthTxID { get; set; }
        public string CreatedBy { get; set; }
        public DateTime CreatedOn { get; set; }
        public int CustID { get; set; }
        public string CustomerRefID { get; set; }
        public DateTime EndDate { get; set; }
        public int ID { get; set; }
        public bool IsEnabled { get; set; }
        public decimal LimitLifeTime { get; set; }
        public decimal LimitPerCharge { get; set; }
        public int MerchID { get; set; }
        /// <summary>
        /// NumDays sits beside StartDate and EndDate, but nothing here computes it from them.
        /// </summary>
        public int NumDays { get; set; }
        public string RPGUID { get; set; }
        public string ServiceDescrip { get; set; }
        public DateTime StartDate { get; set; }
    }
}
