using System.Threading.Tasks;
using FrameworkBO.Server.AiDocumentLinking.Models;
using FrameworkBO.Server.AiDocumentLinking.Models.Kno2;

namespace FrameworkBO.Server.AiDocumentLinking.Interfaces.Kno2
{
	// This interface is for Marking that a particular message has been given the status
	// 1) Processed: Chart has been opened and acknowledged, e.g. TCR, Actions in system associated with attachment object, Mark as Reviewed.
	// 2) Suspended: Chart has been opened and action taken is to Delete.
	public interface IAiKno2MessageStatusClient
	{
		/// <summary>
		/// Each call returns the result type together with the raw exchange context, so failures
		/// can still be logged.
		/// </summary>
		Task<(AidlSendResponseResultType ResultType, AidlKno2Context content)> SetProcessedAsync(string messageId, AidlKno2ConfigDto configDto);

		/// <summary>
		/// Marks a message as suspended, which applies when the chart action taken was a delete.
		/// </summary>
		Task<(AidlSendResponseResultType ResultType, AidlKno2Context content)> SetSuspendedAsync(string messageId, AidlKno2ConfigDto configDto);
	}
}
