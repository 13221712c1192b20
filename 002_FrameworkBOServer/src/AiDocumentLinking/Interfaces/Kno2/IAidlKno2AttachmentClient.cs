using System.Threading.Tasks;
using FrameworkBO.Server.AiDocumentLinking.Models;
using FrameworkBO.Server.AiDocumentLinking.Models.Kno2;

namespace FrameworkBO.Server.AiDocumentLinking.Interfaces.Kno2
{
	/// <summary>
	/// This interface will allow for the downloading of an attachment from the AIDL system so that the user can perform
	/// the Chart Open marking which will indicate that the message was acknowledged by the user
	/// </summary>
	public interface IAidlKno2AttachmentClient
	{
		/// <summary>
		/// Returns the downloaded document data together with the exchange context for that call.
		/// </summary>
		Task<(AidlDocumentData documentData, AidlKno2Context kno2Context)> DownloadAttachmentAsync(Kno2Attachment attachment, AidlKno2ConfigDto configDto);
	}
}
