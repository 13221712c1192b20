using System.Threading.Tasks;
using FrameworkBO.Server.AiDocumentLinking.Models.Kno2;

namespace FrameworkBO.Server.AiDocumentLinking.Interfaces.Kno2
{
	/// <summary>
	/// This client will provide the basic downloading of messages from the KNO2 service using limiters from the AIDL Config
	/// </summary>
	public interface IAidlKno2MessageClient
	{
		/// <summary>
		/// Fetches messages, limited by the settings in the configuration.
		/// </summary>
		Task<(AidlKno2GetMessagesResponseDto getMessagesResult, AidlKno2Context content)> GetMessagesAsync(AidlKno2ConfigDto configDto);
	}
}
