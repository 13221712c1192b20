using System.Threading.Tasks;
using FrameworkBO.Server.AiDocumentLinking.Models;
using FrameworkBO.Server.AiDocumentLinking.Models.Kno2;

namespace FrameworkBO.Server.AiDocumentLinking.Interfaces.Kno2
{
	/// <summary>
	/// Send a message to the AIDL.  This will be used to send a message
	/// to functional end point with an Acknowledgement or a Failure
	/// </summary>
	public interface IAidlKno2MessageService
	{
		/// <summary>
		/// Sends an acknowledgement or a failure back to the service and returns the outcome.
		/// </summary>
		Task<AidlSendResponseResultType> SendMessageAsync(AidlKno2Context kno2Content,
			AidlKno2ConfigDto configDto);
	}
}
