using FrameworkBO.Server.AiDocumentLinking.Models;
using Neo.Core;

namespace FrameworkBO.Server.AiDocumentLinking.Interfaces
{
	/// <summary>
	/// Create and send an outoing SMTP message to the AiDL Service containing the
	/// identified `Document` as an attachment.  Creating a message will allow the
	/// AiDL service to send a POST message to /DirectMessageReceipt as the message
	/// passes through the services.
	/// </summary>
	public interface IAidlDocumentMessageService
	{
		/// <summary>
		/// Sends the identified document out as an attachment. Delivery receipts come back later on
		/// their own path, not from this call.
		/// </summary>
		void SendDocument(ObjectContext objectContext, AidlDocumentContext documentContext,
			AidlConfigDto configDto);
	}
}
