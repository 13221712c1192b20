/*
 * Registers this server as a client of an external identity API, manages that client's
 * credentials, and forwards the FHIR registration and SMART launch calls to the identity API
 * repository. Each client id and secret pair is kept as product parameters: the secret is
 * encrypted with StringCipher under one passphrase, and the id is stored as plain text. When a
 * client config helper finds either value empty, it registers a new client, saves both values, and
 * continues with the plain pair. Later calls decrypt the stored secret instead. Access tokens,
 * Basic auth strings, bearer headers and pushed authorization requests are all built from that
 * pair, and repository failures are passed back as CommandResult values.
 */
using AppService.Core.Models.Identity;
using AppService.Frameworks.Validation;
using FrameworkBO.Server.Identity;
using FrameworkBO.Server.Interfaces.Identity;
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

namespace FrameworkBO.Server.Identity {
    public class IdentityService : IIdentityService
    {
        /// <summary>
        /// Passphrase given to StringCipher both when a client or API resource secret is encrypted
        /// for storage and when a stored client secret is decrypted for use.
        /// </summary>
        private const string CipherPassPhrase = "STRING-CIPHER-PASSPHRASE";

        private readonly IRegistrationCustomerLicenseService _registrationCustomerLicenseService;
        private readonly IIdentityApiRepository _identityApiRepository;
        /// <summary>
        /// Built in the constructor and shared with the license service, so both read product
        /// parameters through this one instance.
        /// </summary>
        private readonly IProductParameterRepository _productParameterRepository;
        /// <summary>
        /// Only the identity API repository is injected. The product parameter repository is
        /// created here from the database context before it is handed to the license service, so
        /// these two assignments must stay in this order.
        /// </summary>
        public IdentityService(IIdentityApiRepository identityApiRepository, IAppServerDbContext dbContextProvider)
        {
            _productParameterRepository = new ProductParameterRepository(dbContextProvider);
            _registrationCustomerLicenseService = new RegistrationCustomerLicenseService(_productParameterRepository);
            _identityApiRepository = identityApiRepository;
        }

        /// <summary>
        /// This method and the next four pass their arguments unchanged to the identity API
        /// repository and return its result. The caller supplies the access token.
        /// </summary>
        public async Task<CommandResult<UsersRegistrationResponseDto>> PostRegisterFhirProvider(IObjectContextAsync objectContext, string accessToken, PersonIdentityRegistrationDto personRegistration)
        {
            return await _identityApiRepository.PostRegisterFhirProvider(objectContext, accessToken, personRegistration);
        }

        public async Task<CommandResult<UsersRegistrationResponseDto>> PostRegisterFhirPerson(IObjectContextAsync objectContext, string accessToken, PersonIdentityRegistrationDto personRegistration)
        {
            return await _identityApiRepository.PostRegisterFhirPerson(objectContext, accessToken, personRegistration);
        }

        public async Task<CommandResult<UsersRegistrationResponseDto>> PostRegisterIdentityUser(IObjectContextAsync objectContext, string accessToken, PersonIdentityRegistrationDto personRegistration)
        {
            return await _identityApiRepository.PostRegisterIdentityUser(objectContext, accessToken, personRegistration);
        }

        public async Task<CommandResult<UsersRegistrationResponseDto>> PostRegisterFhirPatient(IObjectContextAsync objectContext, string accessToken, PersonIdentityRegistrationDto personIdentityRegistrationDto)
        {
            return await _identityApiRepository.PostRegisterFhirPatient(objectContext, accessToken, personIdentityRegistrationDto);
        }

        public async Task<CommandResult<SmartFhirLaunchContextResponseDto>> GetSmartFhirLaunchContextToken(IObjectContextAsync objectContext, string accessToken, Dictionary<string, string> context)
        {
            return await _identityApiRepository.GetSmartFhirLaunchContextToken(objectContext, accessToken, context);
        }

        public async Task<CommandResult> RegisterIdentityApiResource(ObjectContext objectContext)
        {
            var asyncObjectContext = (IObjectContextAsync)objectContext;

            // The token is fetched first. Fetching it can itself register a new client and save
            // that client's credentials before the API resource is registered.
            var accessTokenResult = await GetDralanoIdentityAccessToken((IObjectContextAsync)objectContext);
            if (accessTokenResult.IsFailure)
                return accessTokenResult;

            // The early returns here and above happen before any product parameter is fetched, so
            // a failure leaves all three parameters untouched.
            var resultObject = await _identityApiRepository.RegisterIdentityApiResource((IObjectContextAsync)objectContext, accessTokenResult.Result);
            if (resultObject.IsFailure)
                return resultObject;

            // Only the resource secret is encrypted. The resource URL and name are stored exactly
            // as the registration returned them.
            var encryptedSecret = StringCipher.Encrypt(resultObject.Result.ApiResourceSecret,
                CipherPassPhrase);

            //add product parameters for the registered identity api resource
            var resourceUrlProductParameter = await asyncObjectContext.GetObjectAsync<ListProductParameter>(new FetchSpecification<ListProductParameter>
            {
                Qualifier = Qualifier.Format("ProductParameterUid={0}", SystemGuid.ProductParameter_FHIRApiResourceUrl)
            });
            resourceUrlProductParameter.StringValue = resultObject.Result.ApiResourceUrl;
            // UserDefined is set to 2 on every product parameter this class writes.
            resourceUrlProductParameter.UserDefined = 2;

            var resourceSecretProductParameter = await asyncObjectContext.GetObjectAsync<ListProductParameter>(new FetchSpecification<ListProductParameter>
            {
                Qualifier = Qualifier.Format("ProductParameterUid={0}", SystemGuid.ProductParameter_FHIRApiResourceSecret)
            });
            resourceSecretProductParameter.StringValue = encryptedSecret;
            resourceSecretProductParameter.UserDefined = 2;

            var resourceNameProductParameter = await asyncObjectContext.GetObjectAsync<ListProductParameter>(new FetchSpecification<ListProductParameter>
            {
                Qualifier = Qualifier.Format("ProductParameterUid={0}", SystemGuid.ProductParameter_FHIRApiResourceName)
            });
            resourceNameProductParameter.StringValue = resultObject.Result.ApiResourceName;
            resourceNameProductParameter.UserDefined = 2;
            // A single save commits the URL, encrypted secret and name together. The success
            // result carries no data.
            await objectContext.SaveChangesAsync();
            return CommandResult.Success();
        }

        public async Task<CommandResult<string>> GetDralanoIdentityAccessToken(IObjectContextAsync asyncObjectContext)
        {
            // May register a new client on first use (see GetDralanoClientConfig). A failure is
            // re-typed to the string result and returned as is.
            var practiceClientConfigResult = await GetDralanoClientConfig(asyncObjectContext);
            if (practiceClientConfigResult.ConvertIfFailure(out CommandResult<string> error))
                return error;

            // The grant type is looked up by name on each call, so a change to that parameter
            // applies to the next token request.
            var grantTypeProduct = await _productParameterRepository.ReadByNameAsync(asyncObjectContext, "IdentityApi.GrantType");

            return await _identityApiRepository.GetIdentityAccessToken(asyncObjectContext,
                practiceClientConfigResult.Result.clientSecret, practiceClientConfigResult.Result.clientId,
                grantTypeProduct.StringValue);
        }


        public async Task<CommandResult<string>> GetDralanoIdentityBasicAuth(IObjectContextAsync asyncObjectContext)
        {
            var practiceClientConfigResult = await GetDralanoClientConfig(asyncObjectContext);
            if (practiceClientConfigResult.ConvertIfFailure(out CommandResult<string> error))
                return error;

            // Builds the raw Basic credential value, without a "Basic " prefix. For example, id
            // "abc" and secret "xyz" give "abc:xyz", which encodes to "YWJjOnh5eg==". Because
            // ASCII encoding is used, any non-ASCII character in either value is sent as '?'.
            return Convert.ToBase64String(Encoding.ASCII.GetBytes(practiceClientConfigResult.Result.clientId + ":" + practiceClientConfigResult.Result.clientSecret));
        }

        /// <summary>
        /// Registers a new client, using the account id and name from the registration license, and
        /// stores the returned credentials. It returns the plain secret and id, so the caller needs
        /// no decryption step.
        /// </summary>
        private async Task<CommandResult<(string clientSecret, string clientId)>> RegisterIdentityClient(IObjectContextAsync asyncObjectContext)
        {
            var license = _registrationCustomerLicenseService.ReadAccount();
            var metricRegistrationRequestDto = new MetricRegistrationRequestDto
            {
                SalesforceID = license.GetAccountId(),
                Name = license.GetAccountName(),
                Type = "Dralano"
            };
            var registrationResponseResult = await _identityApiRepository.PostRegisterAndGetClientSecret(
                asyncObjectContext,
                metricRegistrationRequestDto
            );
            // A failed registration returns before any parameter is fetched or saved.
            if (registrationResponseResult.ConvertIfFailure(out CommandResult<(string clientSecret, string clientId)> failure))
                return failure;

            var clientSecretProductParameter = await asyncObjectContext.GetObjectAsync<ListProductParameter>(new FetchSpecification<ListProductParameter>
            {
                Qualifier = Qualifier.Format("ProductParameterUid={0}", SystemGuid.IdentityApiDralanoClientSecret)
            });
            // The secret is stored encrypted and the id is stored as plain text, matching how
            // GetDralanoClientConfig reads them back.
            clientSecretProductParameter.StringValue = FrameworkBO.Util.StringCipher.Encrypt(registrationResponseResult.Result.ClientSecret, CipherPassPhrase);
            clientSecretProductParameter.UserDefined = 2;

            var clientIdProductParameter = await asyncObjectContext.GetObjectAsync<ListProductParameter>(new FetchSpecification<ListProductParameter>
            {
                Qualifier = Qualifier.Format("ProductParameterUid={0}", SystemGuid.IdentityApiDralanoClientId)
            });
            clientIdProductParameter.StringValue = registrationResponseResult.Result.ClientID;
            clientIdProductParameter.UserDefined = 2;
            // Both parameters are saved before the pair is returned, so the next config lookup
            // finds them and does not register again.
            await asyncObjectContext.SaveChangesAsync();

            // The tuple becomes a successful CommandResult through an implicit conversion, as the
            // plain returns elsewhere in this class do.
            return (registrationResponseResult.Result.ClientSecret, registrationResponseResult.Result.ClientID);
        }
        /// <summary>
        /// Same flow as GetDralanoIdentityAccessToken, except the credentials come from the
        /// telehealth client parameters. The grant type parameter is shared by both.
        /// </summary>
        public async Task<CommandResult<string>> GetTelehealthIdentityAccessToken(IObjectContextAsync asyncObjectContext)
        {
            var telehealthClientConfigResult = await GetTelehealthClientConfig(asyncObjectContext);
            if (telehealthClientConfigResult.ConvertIfFailure(out CommandResult<string> error))
                return error;

            var grantTypeProduct = await _productParameterRepository.ReadByNameAsync(asyncObjectContext, "IdentityApi.GrantType");

            return await _identityApiRepository.GetIdentityAccessToken(asyncObjectContext,
                telehealthClientConfigResult.Result.clientSecret, telehealthClientConfigResult.Result.clientId,
                grantTypeProduct.StringValue);
        }

        /// <summary>
        /// Reads the stored pair by parameter name. If either the encrypted secret or the id is
        /// null or empty, a new client is registered, which replaces both stored values even when
        /// only one was missing. Otherwise the stored secret is decrypted and returned with the
        /// stored id.
        /// </summary>
        private async Task<CommandResult<(string clientSecret, string clientId)>> GetDralanoClientConfig(IObjectContextAsync asyncObjectContext)
        {
            var encryptedClientSecret = await _productParameterRepository.ReadByNameAsync(asyncObjectContext, "IdentityApi.Dralano.ClientSecret");
            var clientId = (await _productParameterRepository.ReadByNameAsync(asyncObjectContext, "IdentityApi.Dralano.ClientId"))?.StringValue;
            string clientSecret;
            //the secret and client id will only be available after a client has been registered
            if (string.IsNullOrEmpty(encryptedClientSecret?.StringValue) ||
                string.IsNullOrEmpty(clientId))
            {
                // Uses the plain values returned by the registration rather than re-reading and
                // decrypting what it has just saved.
                var newClientIdSecret = await RegisterIdentityClient(asyncObjectContext);
                if (newClientIdSecret.IsFailure)
                    return newClientIdSecret;
                clientSecret = newClientIdSecret.Result.clientSecret;
                clientId = newClientIdSecret.Result.clientId;
            }
            else
            {
                clientSecret = FrameworkBO.Util.StringCipher.Decrypt(encryptedClientSecret.StringValue, CipherPassPhrase);
            }
            return (clientSecret, clientId);
        }
        /// <summary>
        /// Same lazy pattern as GetDralanoClientConfig, with the registration done inline. The new
        /// pair is saved under the telehealth client parameters and returned in plain text.
        /// </summary>
        private async Task<CommandResult<(string clientSecret, string clientId)>> GetTelehealthClientConfig(IObjectContextAsync objectContext)
        {

            // The parameter is already typed as IObjectContextAsync, so this cast only gives the
            // same object a second name. Both names are used below.
            var asyncObjectContext = (IObjectContextAsync)objectContext;
            // Unlike the Dralano lookup, these parameters are read by their Guid, not by name.
            var encryptedClientSecret = await _productParameterRepository.ReadAsync(objectContext, SystemGuid.IdentityApiTelehealthClientSecret);
            var clientId = (await _productParameterRepository.ReadAsync(objectContext, SystemGuid.IdentityApiTelehealthClientId))?.StringValue;
            string clientSecret;
            //the secret and client id will only be available after a client has been registered
            if (string.IsNullOrEmpty(encryptedClientSecret?.StringValue) ||
                string.IsNullOrEmpty(clientId))
            {
                // The registration body is built from the license account exactly as in
                // RegisterIdentityClient. Only the parameters written below differ.
                var license = _registrationCustomerLicenseService.ReadAccount();


                var metricRegistrationRequestDto = new MetricRegistrationRequestDto
                {
                    SalesforceID = license.GetAccountId(),
                    Name = license.GetAccountName(),
                    Type = "Dralano"
                };
                var registrationResponseResult = await _identityApiRepository.PostRegisterAndGetClientSecret(
                    objectContext,
                    metricRegistrationRequestDto
                );
                if (registrationResponseResult.ConvertIfFailure(out CommandResult<(string, string)> failure))
                    return failure;

                var clientSecretProductParameter = await asyncObjectContext.GetObjectAsync<ListProductParameter>(new FetchSpecification<ListProductParameter>
                {
                    Qualifier = Qualifier.Format("ProductParameterUid={0}", SystemGuid.IdentityApiTelehealthClientSecret)
                });
                clientSecretProductParameter.StringValue = FrameworkBO.Util.StringCipher.Encrypt(registrationResponseResult.Result.ClientSecret, CipherPassPhrase);
                clientSecretProductParameter.UserDefined = 2;

                var clientIdProductParameter = await asyncObjectContext.GetObjectAsync<ListProductParameter>(new FetchSpecification<ListProductParameter>
                {
                    Qualifier = Qualifier.Format("ProductParameterUid={0}", SystemGuid.IdentityApiTelehealthClientId)
                });
                clientIdProductParameter.StringValue = registrationResponseResult.Result.ClientID;
                clientIdProductParameter.UserDefined = 2;
                // The pair is saved before being returned, so later calls take the decrypt branch.
                await asyncObjectContext.SaveChangesAsync();

                clientSecret = registrationResponseResult.Result.ClientSecret;
                clientId = registrationResponseResult.Result.ClientID;
            }
            else
            {
                clientSecret = FrameworkBO.Util.StringCipher.Decrypt(encryptedClientSecret.StringValue, CipherPassPhrase);
            }

            return (clientSecret, clientId);
        }

        /// <summary>
        /// Returns an empty string rather than null when the resource URL parameter does not exist.
        /// </summary>
        public async Task<string> GetApiResourceUrl(IObjectContextAsync objectContext)
        {
            var urlParameter = await _productParameterRepository.ReadAsync(objectContext, SystemGuid.ProductParameter_FHIRApiResourceUrl);
            if (urlParameter != null)
                return urlParameter.StringValue;
            return string.Empty;
        }

        public async Task<string> GetCustomersIdentityClientID(IObjectContextAsync objectContext)
        {
            // Returns the stored id with no registration fallback, so it yields a value only after
            // a client has been registered.
            return (await _productParameterRepository.ReadByNameAsync(objectContext, "IdentityApi.Dralano.ClientId")).StringValue;
        }

        public async Task<string> GetCustomersIdentityClientSecret(IObjectContextAsync objectContext)
        {
            // Returns the stored string as is. GetDralanoClientConfig decrypts this same parameter
            // before using it.
            return (await _productParameterRepository.ReadByNameAsync(objectContext, "IdentityApi.Dralano.ClientSecret")).StringValue;
        }



        public async Task<CommandResult<AuthenticationHeaderValue>> GetDralanoIdentityAccessTokenHeader(IObjectContextAsync asyncObjectContext)
        {
            var tokenResult = await GetDralanoIdentityAccessToken(asyncObjectContext);
            // A token failure is re-typed to the header result. A success is wrapped as a Bearer
            // authorization header.
            if (tokenResult.ConvertIfFailure(out CommandResult<AuthenticationHeaderValue> value))
                return value;

            return new AuthenticationHeaderValue("Bearer", tokenResult.Result);
        }


        public async Task<CommandResult<string>> CreateParRequestAsync(IObjectContextAsync objectContext, string redirectUri, string username)
        {
            // The Basic auth call may register a client when no id is stored yet, so the stored
            // id is read after it.
            var basicAuthResult = await GetDralanoIdentityBasicAuth(objectContext);
            if (basicAuthResult.IsFailure)
                return basicAuthResult;
            string clientId = await GetCustomersIdentityClientID(objectContext);
            // Sends the Basic credential and the stored client id, together with the caller's
            // redirect URI and user name, to create the pushed authorization request.
            return await _identityApiRepository.CreateParRequestAsync(objectContext, basicAuthResult.Result, clientId, redirectUri, username);
        }

        /// <summary>
        /// Overload for the authorization code exchange. It resolves the Dralano pair, registering
        /// a client if none is stored, then passes the id, secret, redirect URI and code to the
        /// repository.
        /// </summary>
        public async Task<CommandResult<TokenReponseDto>> GetDralanoIdentityAccessToken(IObjectContextAsync objectContext, string code, string redirectUri)
        {
            var practiceClientConfigResult = await GetDralanoClientConfig(objectContext);

            return await _identityApiRepository.GetIdentityAccessToken(objectContext,
                practiceClientConfigResult.Result.clientId, practiceClientConfigResult.Result.clientSecret, redirectUri, code
            );
        }

        public async Task<CommandResult<string>> CreateIdentityLogoutUrl(IObjectContextAsync objectContextAsync, string redirect)
        {
            var baseUrlProductParameter = await _productParameterRepository.ReadAsync(objectContextAsync, SystemGuid.IdentityApiBaseUrl);

            // The base URL is joined directly to "connect/endsession", so the stored base must end
            // with a slash. The redirect is URL-encoded: for example, "a b/c" becomes "a+b%2fc".
            string logoutUrl = $"{baseUrlProductParameter.StringValue}connect/endsession?post_logout_redirect_uri={HttpUtility.UrlEncode(redirect)}";

            return logoutUrl;
        }

    }
}
