/*
 * Declares the HTTP-level calls to the identity API, each taking an async object context. The four
 * registration calls (provider, person, identity user, patient) send a
 * PersonIdentityRegistrationDto with a caller-supplied access token and return a
 * UsersRegistrationResponseDto. Other calls obtain tokens, register the API resource, get a SMART
 * FHIR launch context token and create a PAR request. All results come wrapped in CommandResult.
 */
using AppService.Caching.InMemory;
using AppService.Core.Http;
using AppService.Core.Models.Identity;
using AppService.Frameworks.Validation;
using FrameworkBO.Server.Repositories.ProductParameters;
using FrameworkBO.Util;
using FrameworkBO.Util.NameFormat;
using cyviRix.Framework.Util;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.Repositories.Interfaces;
using cyviRix.FrameworkBO.WebServices.RestClients.PlatformServices.DTO;
using Neo.Core;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using System.Text;
using System.Net;
using System.Net.Http.Formatting;
using System.Web;
using FrameworkBO.Server.Identity;

namespace FrameworkBO.Server.Interfaces.Identity
{
    public interface IIdentityApiRepository
    {
        Task<CommandResult<UsersRegistrationResponseDto>> PostRegisterFhirProvider(IObjectContextAsync objectContextAsync, string accessToken, PersonIdentityRegistrationDto personRegistration);
        Task<CommandResult<UsersRegistrationResponseDto>> PostRegisterFhirPerson(IObjectContextAsync objectContextAsync, string accessToken, PersonIdentityRegistrationDto personRegistration);
        Task<CommandResult<UsersRegistrationResponseDto>> PostRegisterIdentityUser(IObjectContextAsync objectContextAsync, string accessToken, PersonIdentityRegistrationDto personRegistration);
        Task<CommandResult<UsersRegistrationResponseDto>> PostRegisterFhirPatient(IObjectContextAsync objectContextAsync, string accessToken, PersonIdentityRegistrationDto personRegistration);
        /// <summary>
        /// Takes no access token, unlike the registration calls. It sends a
        /// MetricRegistrationRequestDto and returns the client secret in a
        /// MetricRegistrationResponseDto.
        /// </summary>
        Task<CommandResult<MetricRegistrationResponseDto>> PostRegisterAndGetClientSecret(IObjectContextAsync objectContextAsync, MetricRegistrationRequestDto requestContent);
        /// <summary>
        /// This overload takes client credentials and a grant type and returns only the token
        /// string. The overload that takes a redirectUri and code returns a full TokenReponseDto.
        /// </summary>
        Task<CommandResult<string>> GetIdentityAccessToken(IObjectContextAsync objectContextAsync, string clientSecret, string clientId, string grantType);
        Task<CommandResult<TokenReponseDto>> GetIdentityAccessToken(IObjectContextAsync objectContextAsync, string clientId, string secret, string redirectUri, string code);
        Task<CommandResult<ResourceRegistrationResultDto>> RegisterIdentityApiResource(IObjectContextAsync objectContextAsync, string accessToken);
        /// <summary>
        /// launchContext is a map from string to string that is sent as the launch context.
        /// </summary>
        Task<CommandResult<SmartFhirLaunchContextResponseDto>> GetSmartFhirLaunchContextToken(IObjectContextAsync objectContextAsync, string accessToken, Dictionary<string, string> launchContext);
        /// <summary>
        /// Authenticates with a basicAuth string rather than an access token, and sends client id,
        /// redirect URI and username.
        /// </summary>
        Task<CommandResult<string>> CreateParRequestAsync(IObjectContextAsync objectContextAsync, string basicAuth, string clientId, string redirectUri, string username);
    }
}
