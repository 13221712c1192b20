/*
 * Data holder for one patient statement's metadata: patient, responsible party, account, batch
 * detail, statement date, attachment and file, status, charge and due dates, minimum payment and
 * description.
 */
using System;

namespace FrameworkBO.Server.InteliChart.Models
{
    public class StatementMetaDataOutOfDateDto
    {
        public Guid PersonUid { get; set; }
        public string PatientName { get; set; }
        public Guid AccountResponsiblePartyUid { get; set; }
        public string AccountResponsiblePartyName { get; set; }
        public string AccountNumber { get; set; }
        public Guid StatementBatchDetailUid { get; set; }
        public DateTime StatementDate { get; set; }
        public Guid AttachmentUid { get; set; }
        public string StatementStatus { get; set; }
        public short CompletionStatus { get; set; }
        public short OnDemand { get; set; }
        public string FileName { get; set; }
        /// <summary>
        /// The charge dates and due date are strings rather than DateTime like StatementDate, so
        /// their format is whatever the filler supplies.
        /// </summary>
        public string OldestChargeDate { get; set; }
        public string NewestChargeDate { get; set; }
        public string DueDate { get; set; }
        public decimal MinimumPaymentDue { get; set; }
        public string Description { get; set; }
    }
}
