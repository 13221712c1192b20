/*
 * Declares token handling for the Kno2 config: an async call that returns a CommandResult of
 * AidlSendResponseResultType, a getter for the current token data, expiry and validity checks, and
 * two parameterless calls, ClearAuthorizationToken and Reset.
 */
using System.Threading.Tasks;
using AppService.Frameworks.Validation;
using FrameworkBO.Server.AiDocumentLinking.Models;
using FrameworkBO.Server.AiDocumentLinking.Models.Kno2;

namespace FrameworkBO.Server.AiDocumentLinking.Interfaces.Kno2
{
	/// <summary>
	/// Maintain the Token handling and releasing process.
	/// </summary>
	public interface IAidlKno2AuthenticationService
	{
		Task<CommandResult<AidlSendResponseResultType>> GetNewTokenIfNeededAsync(AidlKno2ConfigDto configDto);
		AidlKno2AuthorizationTokenData GetCurrentToken();

		bool IsAuthorizationTokenExpired();

		void ClearAuthorizationToken();

		bool IsTokenValid(AidlKno2AuthorizationTokenData authorizationTokenData);

		void Reset();
	}
}
