using System.Net.Http;
using System.Threading.Tasks;
using FrameworkBO.Server.AiDocumentLinking.Models.Kno2;

namespace FrameworkBO.Server.AiDocumentLinking.Kno2Client
{
	/// <summary>
	/// This interface will manage the setting of the RequestMessages token.
	/// </summary>
	public interface IAidlKno2TokenService
	{
		/// <summary>
		/// Both properties must be set before SetTokenAsync is called, since the token depends on
		/// them.
		/// </summary>
		AidlKno2ConfigDto Kno2Config { get; set; }
		AidlKno2Context Kno2Content { get; set; }

		/// <param name="requestMessage"></param>
		/// <returns></returns>
		Task<bool> SetTokenAsync(HttpRequestMessage requestMessage);
	}
}
