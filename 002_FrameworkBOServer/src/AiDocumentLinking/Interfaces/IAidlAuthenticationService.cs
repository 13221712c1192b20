/*
 * Declares token retrieval as a CommandResult of AidlAccessTokenDto, plus two parameterless calls,
 * Clear and Reset.
 */
using AppService.Frameworks.Validation;
using FrameworkBO.Server.AiDocumentLinking.Models;
using Neo.Core;

namespace FrameworkBO.Server.AiDocumentLinking.Interfaces
{
	public interface IAidlAuthenticationService
	{
		 CommandResult<AidlAccessTokenDto> GetAccessToken(ObjectContext objectContext);
		 void Clear();
		 void Reset();
	}
}
