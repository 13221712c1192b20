/*
 * A DTO for one statement batch detail row. It links a batch, responsible party, financial center
 * and attachment, and carries a completion status and a statement date.
 */
using System;
using cyviRix.Prm.BusinessObject;

namespace cyviRix.FrameworkBO.Repositories.Models
{
    public class StatementBatchDetailDto
    {
        public Guid StatementBatchDetailUid { get; set; }

        public Guid StatementBatchUid { get; set; }

        public Guid AccountResponsiblePartyUid { get; set; }

        public Guid FinancialCenterUid { get; set; }

        public Guid AttachmentUid { get; set; }

        /// <summary>
        /// The completion status reuses the enum declared on StatementBatchDetailBase, so the DTO
        /// needs no conversion for it.
        /// </summary>
        public StatementBatchDetailBase.CompletionStatuss CompletionStatus { get; set; }

        public DateTime? StatemenDate { get; set; }
    }
}
