using Neo.Core;
using AppService.Frameworks.Validation;

namespace cyviRix.FrameworkBO.Interfaces
{
    /// <summary>
    /// Is  wrapper for json handler which will be exteded and managed by in code there is secret key etc...
    /// </summary>
    public interface IGeneratedDocumentJsonWebTokenHandler
    {
        /// <summary>
        /// Method is used to handle generation of GeneratedIdDocumentJsonWebTokenObject token string
        /// </summary>
        string GetToken<T>(T data) where T:class;

        /// <summary>
        /// Validate token.
        /// </summary>
        CommandResult<T> ValidateAndExtractToken<T>(string tokenString) where T:class;
    }
}
