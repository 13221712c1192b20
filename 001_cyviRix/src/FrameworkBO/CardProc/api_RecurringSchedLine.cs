/*
 * Holds one scheduled payment of a recurring consent, linked by ConsentID and RPGUID, with due
 * date, amount, sequence numbers, status and the resulting transaction id. It also serves as the
 * ScheduledPayment member of api_RecurringScheduleModifyResponse.
 */
using System;

namespace FrameworkBO.CardProc
{
    [System.Runtime.Serialization.DataContract(Name = "api_RecurringSchedLine", Namespace = "http://schemas.datacontract.org/2004/07/EP.Enterprise.API")]
    public class api_RecurringSchedLine
    {
        [System.Runtime.Serialization.DataMember] public int AcctHolderID { get; set; }
        [System.Runtime.Serialization.DataMember] public int AcctNo { get; set; }
        [System.Runtime.Serialization.DataMember] public int ConsentID { get; set; }
        [System.Runtime.Serialization.DataMember] public DateTime DueOn { get; set; }
        [System.Runtime.Serialization.DataMember] public int ID { get; set; }
        [System.Runtime.Serialization.DataMember] public string LastName { get; set; }
        [System.Runtime.Serialization.DataMember] public int MerchID { get; set; }
        /// <summary>
        /// OfTotalPayments is a decimal while PaymentNum and SchedNum are ints, so comparing them
        /// involves a type conversion.
        /// </summary>
        [System.Runtime.Serialization.DataMember] public decimal OfTotalPayments { get; set; }
        [System.Runtime.Serialization.DataMember] public decimal PaymentAmt { get; set; }
        [System.Runtime.Serialization.DataMember] public int PaymentNum { get; set; }
        [System.Runtime.Serialization.DataMember] public string Period { get; set; }
        [System.Runtime.Serialization.DataMember] public string RPGUID { get; set; }
        /// <summary>
        /// RStatus, Period and Tries are strings, and this class applies no enum or range to them.
        /// </summary>
        [System.Runtime.Serialization.DataMember] public string RStatus { get; set; }
        [System.Runtime.Serialization.DataMember] public int SchedNum { get; set; }
        [System.Runtime.Serialization.DataMember] public string Tries { get; set; }
        /// <summary>
        /// TxID reads as 0 when its element is absent.
        /// </summary>
        [System.Runtime.Serialization.DataMember] public int TxID { get; set; }
    }
}
