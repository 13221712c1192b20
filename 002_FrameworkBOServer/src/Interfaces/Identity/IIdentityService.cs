/*
 * Declares the higher-level identity service. Its registration and launch-context methods have the
 * same parameters as those in IIdentityApiRepository. It adds methods that take only an object
 * context and return a token, basic auth, an authorization header, the API resource URL, and the
 * customer's client id and secret. Its PAR request and code-exchange token methods need no client
 * credentials, unlike the repository versions.
 */
using AppService.Core.Models.Identity;
using AppService.Frameworks.Validation;
using FrameworkBO.Server.Identity;
using FrameworkBO.Server.License;
using FrameworkBO.Util;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.Repositories.Interfaces;
using cyviRix.FrameworkBO.Repositories.Models;
using cyviRix.FrameworkBO.Services.License.Interfaces;
using cyviRix.FrameworkBO.Services.License.Models;
using cyviRix.FrameworkBO.WebServices.RestClients.PlatformServices.DTO;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using System.Collections.Generic;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using System.Web;
using System;
using System.Text;
using FrameworkBO.Server.Repositories.ProductParameters;

namespace FrameworkBO.Server.Interfaces.Identity
{
    public interface IIdentityService
    {
        Task<CommandResult<UsersRegistrationResponseDto>> PostRegisterFhirProvider(IObjectContextAsync objectContext, string accessToken, PersonIdentityRegistrationDto personRegistration);
        Task<CommandResult<UsersRegistrationResponseDto>> PostRegisterFhirPerson(IObjectContextAsync objectContext, string accessToken, PersonIdentityRegistrationDto personRegistration);
        Task<CommandResult<UsersRegistrationResponseDto>> PostRegisterIdentityUser(IObjectContextAsync objectContext, string accessToken, PersonIdentityRegistrationDto personRegistration);
        Task<CommandResult<UsersRegistrationResponseDto>> PostRegisterFhirPatient(IObjectContextAsync objectContext, string accessToken, PersonIdentityRegistrationDto personIdentityRegistrationDto);
        Task<CommandResult<SmartFhirLaunchContextResponseDto>> GetSmartFhirLaunchContextToken(IObjectContextAsync objectContext, string accessToken, Dictionary<string, string> context);
        /// <summary>
        /// Takes a synchronous ObjectContext and returns a plain CommandResult. The repository
        /// method of the same name needs an access token and returns a
        /// ResourceRegistrationResultDto.
        /// </summary>
        Task<CommandResult> RegisterIdentityApiResource(ObjectContext objectContext);
        /// <summary>
        /// Returns only the token string. The overload taking code and redirectUri returns a
        /// TokenReponseDto.
        /// </summary>
        Task<CommandResult<string>> GetDralanoIdentityAccessToken(IObjectContextAsync asyncObjectContext);
        Task<CommandResult<string>> GetDralanoIdentityBasicAuth(IObjectContextAsync asyncObjectContext);
        Task<CommandResult<string>> GetTelehealthIdentityAccessToken(IObjectContextAsync asyncObjectContext);
        Task<string> GetApiResourceUrl(IObjectContextAsync objectContext);
        Task<string> GetCustomersIdentityClientID(IObjectContextAsync objectContext);
        Task<string> GetCustomersIdentityClientSecret(IObjectContextAsync objectContext);
        /// <summary>
        /// Returns the token already wrapped as an AuthenticationHeaderValue, ready to set on an
        /// HTTP request.
        /// </summary>
        Task<CommandResult<AuthenticationHeaderValue>> GetDralanoIdentityAccessTokenHeader(IObjectContextAsync asyncObjectContext);
        Task<CommandResult<string>> CreateParRequestAsync(IObjectContextAsync objectContext, string redirectUri, string username);
        Task<CommandResult<TokenReponseDto>> GetDralanoIdentityAccessToken(IObjectContextAsync objectContext, string code, string redirectUri);
        /// <summary>
        /// Builds the logout URL with the given redirect target.
        /// </summary>
        Task<CommandResult<string>> CreateIdentityLogoutUrl(IObjectContextAsync objectContextAsync, string redirect);
    }
}
