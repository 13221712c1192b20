/*
 * Declares an async call that turns an HttpResponseMessage and description text into an error
 * string and a content string.
 */
using System.Net.Http;
using System.Threading.Tasks;

namespace FrameworkBO.Server.AiDocumentLinking.Kno2Client
{
	public interface IAidlKno2ErrorResponseInterpreter
	{
		Task<(string error, string content)> InterpretError(HttpResponseMessage sendResult, string descriptionText);
	}
}
