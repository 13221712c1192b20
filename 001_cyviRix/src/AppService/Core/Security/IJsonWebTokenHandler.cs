using AppService.Core.Models.Users;
using AppService.Frameworks.Validation;

namespace AppService.Core.Security
{
    /// <summary>
    /// Issues and checks the signed tokens that carry a user between calls.
    /// </summary>
    public interface IJsonWebTokenHandler
    {
        string GetToken(CurrentUser user);

        CommandResult<AuthenticationResult> ValidateAndExtractToken(string tokenString);

        /// <summary>
        /// Every token issued before now fails validation from then on.
        /// </summary>
        void RevokeTokens();
    }
}
