/*
 * Describes one card transaction record as the card processing service sends it: account holder,
 * amounts, card and batch data, status strings and timestamps. It appears singly in the
 * full-detail reply and as an array in the query reply. Every member is a plain auto-property with
 * no validation, so any consistency between amounts, dates and statuses is whatever the service
 * sent.
 */
using System;

namespace FrameworkBO.CardProc
{
    /// <summary>
    /// Members without an explicit Order are written in ordinal name order by the serializer, which
    /// is why AVSr comes before AcctHolderID; reordering these lines changes nothing on the wire,
    /// but renaming a property changes its element name.
    /// </summary>
    [System.Runtime.Serialization.DataContract(Name = "api_Transaction", Namespace = "http://schemas.datacontract.org/2004/07/EP.Enterprise.API")]
    public class api_Transaction
    {
        [System.Runtime.Serialization.DataMember] public string ACCT_FIRST_NAME { get; set; }
        [System.Runtime.Serialization.DataMember] public string ACCT_LAST_NAME { get; set; }
        [System.Runtime.Serialization.DataMember] public string ACCT_NO { get; set; }
        /// <summary>
        /// Money members are decimal, so amounts keep their exact decimal digits; an absent element
        /// leaves zero, which can't be told apart from a zero that was sent.
        /// </summary>
        [System.Runtime.Serialization.DataMember] public decimal AMOUNT { get; set; }
        [System.Runtime.Serialization.DataMember] public string AVSr { get; set; }
        [System.Runtime.Serialization.DataMember] public int AcctHolderID { get; set; }
        [System.Runtime.Serialization.DataMember] public int BatchLogID { get; set; }
        [System.Runtime.Serialization.DataMember] public int BatchNO { get; set; }
        [System.Runtime.Serialization.DataMember] public int BatchStatus { get; set; }
        [System.Runtime.Serialization.DataMember] public string CARD_TYPE { get; set; }
        [System.Runtime.Serialization.DataMember] public decimal CASHBACK { get; set; }
        [System.Runtime.Serialization.DataMember] public string CVVr { get; set; }
        [System.Runtime.Serialization.DataMember] public bool CardPresent { get; set; }
        [System.Runtime.Serialization.DataMember] public int ConsentID { get; set; }
        /// <summary>
        /// A DateTime whose element is absent stays DateTime.MinValue, so test for that value
        /// before treating it as a real date.
        /// </summary>
        [System.Runtime.Serialization.DataMember] public DateTime CreatedOn { get; set; }
        [System.Runtime.Serialization.DataMember] public string EXP_DATE { get; set; }
        [System.Runtime.Serialization.DataMember] public int EndCustID { get; set; }
        /// <summary>
        /// Flags is a bare integer; no enum or bit names are declared for it here, so any bit tests
        /// live with the callers.
        /// </summary>
        [System.Runtime.Serialization.DataMember] public int Flags { get; set; }
        [System.Runtime.Serialization.DataMember] public decimal HAuthorizedAmount { get; set; }
        [System.Runtime.Serialization.DataMember] public int ID { get; set; }
        [System.Runtime.Serialization.DataMember] public bool IsLocked { get; set; }
        [System.Runtime.Serialization.DataMember] public bool IsPartialApproval { get; set; }
        [System.Runtime.Serialization.DataMember] public string LAST_CHANGED_BY { get; set; }
        [System.Runtime.Serialization.DataMember] public DateTime LastChangedOn { get; set; }
        [System.Runtime.Serialization.DataMember] public int MerchID { get; set; }
        [System.Runtime.Serialization.DataMember] public int Origin { get; set; }
        [System.Runtime.Serialization.DataMember] public string PAYMENT_TYPE { get; set; }
        [System.Runtime.Serialization.DataMember] public bool PartialAuthApproved { get; set; }
        /// <summary>
        /// PreAuthID, RefTxID and the other integer keys read zero when their element is missing.
        /// </summary>
        [System.Runtime.Serialization.DataMember] public int PreAuthID { get; set; }
        [System.Runtime.Serialization.DataMember] public decimal PrepaidBalance { get; set; }
        [System.Runtime.Serialization.DataMember] public string REF_ID { get; set; }
        [System.Runtime.Serialization.DataMember] public string RPGUID { get; set; }
        [System.Runtime.Serialization.DataMember] public int RefTxID { get; set; }
        [System.Runtime.Serialization.DataMember] public decimal SALE_TAX { get; set; }
        [System.Runtime.Serialization.DataMember] public int SEQ_NO { get; set; }
        [System.Runtime.Serialization.DataMember] public string SERVER { get; set; }
        [System.Runtime.Serialization.DataMember] public decimal SURCHARGE { get; set; }
        [System.Runtime.Serialization.DataMember] public decimal TIP { get; set; }
        [System.Runtime.Serialization.DataMember] public string TXN_CODE { get; set; }
        /// <summary>
        /// Date, time and combined date-time arrive as three separate values; nothing in this class
        /// keeps them in step.
        /// </summary>
        [System.Runtime.Serialization.DataMember] public DateTime TXN_DATE { get; set; }
        [System.Runtime.Serialization.DataMember] public DateTime TXN_DATETIME { get; set; }
        [System.Runtime.Serialization.DataMember] public DateTime TXN_TIME { get; set; }
        /// <summary>
        /// TxLOCK is a string and IsLocked a separate bool; neither is derived from the other.
        /// </summary>
        [System.Runtime.Serialization.DataMember] public string TxLOCK { get; set; }
        [System.Runtime.Serialization.DataMember] public string TxSTATUS { get; set; }
        [System.Runtime.Serialization.DataMember] public string TxType { get; set; }
        [System.Runtime.Serialization.DataMember] public int UserID { get; set; }
    }
}
