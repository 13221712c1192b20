/*
 * Record of one posting: type, source, method and transfer codes, the total and partial amounts,
 * and remote ids. It also carries a nested Provider object and batch details.
 */
using System;

namespace cyviRix.FrameworkBO.WebServices.RestClients.EKOS.Objects.DTOs
{
    public class Posting
    {
        public string MessageID { get; set; }
        /// <summary>
        /// Codes are plain ints; this class gives them no names or range checks.
        /// </summary>
        public int PostingType { get; set; }
        public int PaymentSource { get; set; }
        public int? PaymentMethod { get; set; }
        public int? TransferFrom { get; set; }
        public int? TransferTo { get; set; }
        public int? PaymentAlloctionType { get; set; }
        /// <summary>
        /// Non-nullable, so it reads 0 when unset. The partial amounts below stay null instead.
        /// </summary>
        public double TotalAmount { get; set; }
        public double? AdjustmentAmount { get; set; }
        public double? RefundAmount { get; set; }
        public double? PaymentByPatient { get; set; }
        public double? PaymentByMedicare { get; set; }
        public DateTime? ClientDOP { get; set; }
        public string RemotePostingID { get; set; }
        public string RemotePaymentID { get; set; }
        public string RemoteClientInsurancePlanID { get; set; }
        public DateTime? RemoteCreatedOn { get; set; }
        /// <summary>
        /// Carries a full Provider object rather than an id, so serializing a posting also writes
        /// the provider's fields.
        /// </summary>
        public Provider Provider { get; set; }
        public string BatchName { get; set; }
        public Guid? BatchUid { get; set; }
        public DateTime? BatchDate { get; set; }
    }
}
