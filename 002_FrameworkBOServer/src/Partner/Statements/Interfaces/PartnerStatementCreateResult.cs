/*
 * Property bag for one statement's creation outcome. It links the batch, batch detail, statement
 * batch detail, responsible party, financial center and attachment ids with the statement XML,
 * completion status, selection flag and error.
 */
using System;

namespace FrameworkBO.Server.Partner.Statements.Interfaces
{
	public class PartnerStatementCreateResult
	{
		public Guid AccountResponsiblePartyUid { get; set; }
		public Guid AttachmentUid { get; set; }
		public Guid BatchProcessDetailUid { get; set; }
		public int CompletionStatus { get; set; }
		public Guid FinancialCenterUid { get; set; }
		public string Error { get; set; }
		public bool Selected { get; set; }
		public Guid StatementBatchDetailUid { get; set; }
		public string StatementXml { get; set; }
	}
}
