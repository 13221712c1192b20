/*
 * Declares two calls that return CommandResult-wrapped DTOs, one querying unviewed portal
 * statements and one submitting statements; each receives the caller's log4net ILog.
 */
using AppService.Core.Models.BatchProcess;
using AppService.Frameworks.Validation;
using log4net;

namespace FrameworkBO.Server.BatchProcessing.Statements
{
	public interface IBatchProcessStatementServerRepository
	{
		CommandResult<BatchProcessGetUnviewedPortalStatementsResponseDto> GetPortalStatmentsUnviewed(
			BatchProcessGetUnviewedPortalStatementsRequestDto request, ILog log);

		CommandResult<ViewBatchProcessStatementsDto> SubmitStatements(BatchProcessStatementSubmitDto batchProcessStatementSubmitDto, ILog log);
	}
}
