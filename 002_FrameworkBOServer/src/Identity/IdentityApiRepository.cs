using AppService.Caching.InMemory;
using AppService.Core.Http;
using AppService.Core.Models.Identity;
using AppService.Frameworks.Validation;
using FrameworkBO.Server.Repositories.ProductParameters;
using FrameworkBO.Util;
using FrameworkBO.Util.NameFormat;
using FrameworkBO.Server.Interfaces.Identity;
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

namespace FrameworkBO.Server.Identity
{
    /// <summary>
    /// Calls the identity service over one cached HttpClient. Each public method returns a failed
    /// CommandResult for non-success status codes instead of throwing.
    /// </summary>
    public class IdentityApiRepository : IIdentityApiRepository
    {
        private readonly IAddInFHIRClientService _addInFHIRClientService;
        private readonly log4net.ILog _log = Logging.MyLogger;
        private readonly IDralanoCache _dralanoCache;
        private readonly IHttpClientFactory _httpClientFactory;
        private readonly IProductParameterRepository _productParameterRepository;

        public const string IdentityHash = "IDENTITY_HASH_PLACEHOLDER";
        public const string IdentityClientCacheKey = "IdentityApi.Client";
        private const string IdentityResponseError = "IdentityApi Response Error.";

        public IdentityApiRepository(IDralanoCache dralanoCache, IHttpClientFactory httpClientFactory, IAppServerDbContext dbContextProvider)
        {
            _dralanoCache = dralanoCache;
            _httpClientFactory = httpClientFactory;
            // The product parameter repository is always built from the given db context. The base
            // URL and API key are read through it at call time, not at construction.
            _productParameterRepository = new ProductParameterRepository(dbContextProvider);
        }

        public IdentityApiRepository(IHttpClientFactory httpClientFactory, IAppServerDbContext dbContextProvider)
        {
            // This overload builds its own cache. The cached HttpClient is therefore shared only
            // among callers that use this repository instance, unlike the overload that injects
            // the cache.
            _dralanoCache = new DralanoCache();
            _httpClientFactory = httpClientFactory;
            _productParameterRepository = new ProductParameterRepository(dbContextProvider);
        }

        /// <summary>
        /// Post the person's information to the FHIR endpoint to create a FHIR user of the Practioner type.
        /// </summary>
        /// <param name="objectContextAsync"></param>
        /// <param name="accessToken"></param>
        /// <param name="personRegistration"></param>
        /// <returns></returns>
        public async Task<CommandResult<UsersRegistrationResponseDto>> PostRegisterFhirProvider(IObjectContextAsync objectContextAsync, string accessToken, PersonIdentityRegistrationDto personRegistration)
        {
            var httpClient = await GetClient(objectContextAsync);

            var fullRoute = new Uri("api/users/practitioner", UriKind.Relative);

            // The practitioner endpoint receives the practitioner projection of the registration,
            // not the full DTO as in the person and user endpoints.
            var content = new StringContent(JsonConvert.SerializeObject(personRegistration.ToPractionerDto()), Encoding.UTF8, "application/json");

            var request = new HttpRequestMessage()
            {
                RequestUri = fullRoute,
                Method = HttpMethod.Post,
                Content = content
            };
            request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
            // Each method checks the status before reading the body, so a failed response never
            // reaches deserialization. The failure is returned with a null value.
            using (var response = await httpClient.SendAsync(request))
            {
                var valid = ValidateResponse(response);

                if (valid.IsFailure)
                {
                    return valid.Convert<UsersRegistrationResponseDto>(null);
                }

                var result = await response.Content.ReadAsStringAsync();

                var registration = JsonConvert.DeserializeObject<UsersRegistrationResponseDto>(result);

                return CommandResult.Success(registration);
            }
        }

        /// <summary>
        /// Post the person's information to the FHIR endpoint to create a FHIR user of the Person type.
        /// </summary>
        /// <param name="objectContextAsync"></param>
        /// <param name="accessToken">Identity service access token.</param>
        /// <param name="personRegistration">Personal information regarding the user.</param>
        /// <returns></returns>
        public async Task<CommandResult<UsersRegistrationResponseDto>> PostRegisterFhirPerson(IObjectContextAsync objectContextAsync, string accessToken, PersonIdentityRegistrationDto personRegistration)
        {
            var httpClient = await GetClient(objectContextAsync);

            var fullRoute = new Uri("api/users/person", UriKind.Relative);

            // The registration DTO is serialized as is for the person endpoint, with no
            // conversion.
            var content = new StringContent(JsonConvert.SerializeObject(personRegistration), Encoding.UTF8, "application/json");

            var request = new HttpRequestMessage()
            {
                RequestUri = fullRoute,
                Method = HttpMethod.Post,
                Content = content
            };
            request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);

            using (var response = await httpClient.SendAsync(request))
            {
                var valid = ValidateResponse(response);

                if (valid.IsFailure)
                {
                    return valid.Convert<UsersRegistrationResponseDto>(null);
                }

                var result = await response.Content.ReadAsStringAsync();

                var registration = JsonConvert.DeserializeObject<UsersRegistrationResponseDto>(result);

                return CommandResult.Success(registration);
            }
        }

        /// <summary>
        /// Post the person's information to the identity endpoint to create an identity user.
        /// </summary>
        /// <param name="objectContextAsync"></param>
        /// <param name="accessToken">Identity service access token.</param>
        /// <param name="personRegistration">Personal information regarding the user.</param>
        /// <returns></returns>
        public async Task<CommandResult<UsersRegistrationResponseDto>> PostRegisterIdentityUser(IObjectContextAsync objectContextAsync, string accessToken, PersonIdentityRegistrationDto personRegistration)
        {
            var httpClient = await GetClient(objectContextAsync);

            var fullRoute = new Uri("api/users", UriKind.Relative);

            var content = new StringContent(JsonConvert.SerializeObject(personRegistration), Encoding.UTF8, "application/json");

            var request = new HttpRequestMessage()
            {
                RequestUri = fullRoute,
                Method = HttpMethod.Post,
                Content = content
            };

            request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);

            using (var response = await httpClient.SendAsync(request))
            {
                var valid = ValidateResponse(response);

                if (valid.IsFailure)
                {
                    return valid.Convert<UsersRegistrationResponseDto>(null);
                }

                var result = await response.Content.ReadAsStringAsync();

                var registration = JsonConvert.DeserializeObject<UsersRegistrationResponseDto>(result);

                return CommandResult.Success(registration);
            }
        }

        /// <summary>
        /// Post the person's information to the FHIR endpoint to create a FHIR user of the Patient type.
        /// </summary>
        /// <param name="objectContextAsync"></param>
        /// <param name="accessToken">Identity service access token.</param>
        /// <param name="personRegistration">Personal information regarding the user.</param>
        /// <returns></returns>
        public async Task<CommandResult<UsersRegistrationResponseDto>> PostRegisterFhirPatient(IObjectContextAsync objectContextAsync, string accessToken, PersonIdentityRegistrationDto personRegistration)
        {
            var httpClient = await GetClient(objectContextAsync);

            var fullRoute = new Uri("api/users/patient", UriKind.Relative);

            // The patient endpoint receives the patient projection of the registration DTO.
            var content = new StringContent(JsonConvert.SerializeObject(personRegistration.ToPatientDto()), Encoding.UTF8, "application/json");

            var request = new HttpRequestMessage()
            {
                RequestUri = fullRoute,
                Method = HttpMethod.Post,
                Content = content
            };

            request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", accessToken); 

            using (var response = await httpClient.SendAsync(request))
            {
                var valid = ValidateResponse(response);

                if (valid.IsFailure)
                {
                    return valid.Convert<UsersRegistrationResponseDto>(null);
                }

                var result = await response.Content.ReadAsStringAsync(); 

                var registration = JsonConvert.DeserializeObject<UsersRegistrationResponseDto>(result);

                return CommandResult.Success(registration);
            }

        }

        /// <summary>
        /// Register a new client with the Identity. Ex, Patient Tracker - Tracking Page and configure the post-login redirection location to a this URL.
        /// </summary>
        /// <param name="objectContextAsync"></param>
        /// <param name="requestContent"></param>
        /// <returns></returns>
        public async Task<CommandResult<MetricRegistrationResponseDto>> PostRegisterAndGetClientSecret(IObjectContextAsync objectContextAsync, MetricRegistrationRequestDto requestContent)
        {
            var content = new StringContent(JsonConvert.SerializeObject(requestContent), Encoding.UTF8, "application/json");
            var httpClient = await GetClient(objectContextAsync);

            var fullRoute = new Uri("api/clients", UriKind.Relative);

            // Client registration is authorized with the stored API key, not with a bearer token.
            // The key is kept encrypted in the product parameter "IdentityApi.ApiKey" and is
            // decrypted with IdentityHash on every call.
            var apiKey = await _productParameterRepository.ReadByNameAsync(objectContextAsync, "IdentityApi.ApiKey");

            var ApiKeyDecrypted = StringCipher.Decrypt(apiKey.StringValue, IdentityHash);

            var request = new HttpRequestMessage()
            {
                RequestUri = fullRoute,
                Method = HttpMethod.Post,
                Content = content
            };
            // The identity service expects this custom authorization scheme for client
            // registration. The decrypted key is sent as the scheme's parameter.
            request.Headers.Authorization = new AuthenticationHeaderValue("dralerex-salesforce-auth", ApiKeyDecrypted);
            using (var response = await httpClient.SendAsync(request))
            {
                var valid = ValidateResponse(response);

                if (valid.IsFailure)
                {
                    return valid.Convert<MetricRegistrationResponseDto>(null);
                }

                var result = await response.Content.ReadAsStringAsync();

                var clientSecret = JsonConvert.DeserializeObject<MetricRegistrationResponseDto>(result);

                // The deserialized DTO is returned through a cast to CommandResult rather than
                // through CommandResult.Success, as in the other registration methods.
                return (CommandResult<MetricRegistrationResponseDto>)clientSecret;
            }
        }

        
        /// <summary>
        /// Get access token from identity. Returns a json formatted string.
        /// </summary>
        /// <param name="objectContextAsync"></param>
        /// <param name="clientSecret"></param>
        /// <param name="clientId"></param>
        /// <param name="grantType"></param>
        public async Task<CommandResult<string>> GetIdentityAccessToken(IObjectContextAsync objectContextAsync, string clientSecret, string clientId, string grantType)
        {
            var client = await GetClient(objectContextAsync);

            var form = new FormUrlEncodedContent(new[]
                    {
                            new KeyValuePair<string, string>("scope", "openid profile email " + clientId),
                            new KeyValuePair<string, string>("grant_type", grantType),
                            new KeyValuePair<string, string>("client_id", clientId),
                            new KeyValuePair<string, string>("client_secret", clientSecret),
                        });

            using (var response = await client.PostAsync("connect/token", form))
            {
                var valid = ValidateResponse(response);

                if (valid.IsFailure) return valid.Convert<string>(null);

                // Only the access_token field of the token response is returned. The rest of the
                // payload (expiry, refresh token) is dropped in this overload.
                var result2 = response.Content.ReadAsAsync<TokenReponseDto>().Result.Access_token;

                return CommandResult.Success(result2);
            }
        }

        /// <summary>
        /// Obtain a new access token.
        /// </summary>
        /// <param name="objectContextAsync"></param>
        /// <param name="clientId"></param>
        /// <param name="secret"></param>
        /// <param name="redirectUri"></param>
        /// <param name="code"></param>
        /// <returns></returns>
        /// <exception cref="Exception"></exception>
        public async Task<CommandResult<TokenReponseDto>> GetIdentityAccessToken(IObjectContextAsync objectContextAsync, string clientId, string secret, string redirectUri, string code)
        {
            var client = await GetClient(objectContextAsync);

            // Authorization-code exchange: redirect_uri must match the one used when the code was
            // issued, and the code can only be redeemed once at the identity service.
            var form = new FormUrlEncodedContent(new[]
                            {
                            new KeyValuePair<string, string>("grant_type", "authorization_code"),
                            new KeyValuePair<string, string>("client_id", clientId),
                            new KeyValuePair<string, string>("client_secret", secret),
                            new KeyValuePair<string, string>("redirect_uri", redirectUri),
                            new KeyValuePair<string, string>("code", code),
                        });

            using (var response = (await client.PostAsync("connect/token", form)))
            {
                var valid = ValidateResponse(response);

                if (valid.IsFailure) return valid.Convert<TokenReponseDto>(null);

                // Unlike the client-credentials overload, this one returns the whole token
                // response, so callers can read fields beyond the access token.
                var result2 = response.Content.ReadAsAsync<TokenReponseDto>().Result;

                return CommandResult.Success(result2);
            }
        }

        /// <summary>
        /// Create a new client if there isn't one in cache, create on if there isn't one in cache
        /// </summary>
        /// <param name="objectContext"></param>
        /// <returns></returns>
        private async Task<HttpClient> GetClient(IObjectContextAsync objectContext)
        {
            // The HttpClient is shared by every call through this cache entry. The base URL
            // parameter is therefore read only when the entry is missing, and a changed
            // IdentityApi.BaseUrl takes effect only after the entry is evicted.
            var client = _dralanoCache.Get<HttpClient>(IdentityClientCacheKey);
            if (client == null)
            {
                client = await CreateIdentityClient(objectContext);
                // The forever policy keeps the client for the life of the cache. Because of this,
                // GetClient creates a client only when the key is absent.
                _dralanoCache.Add(IdentityClientCacheKey, client, DralanoCache.GetForeverDisposableCachePolicy());
            }

            return client;
        }

        /// <summary>
        /// Call the identity api to to create a new Resource or return the existing Resource with the same access token.
        /// </summary>
        /// <param name="objectContextAsync"></param>
        /// <param name="accessToken"></param>
        /// <returns></returns>
        public async Task<CommandResult<ResourceRegistrationResultDto>> RegisterIdentityApiResource(IObjectContextAsync objectContextAsync, string accessToken)
        {
            var httpClient = await GetClient(objectContextAsync);

            var fullRoute = new Uri("api/resources", UriKind.Relative);

            // The request has no body: the resource is determined from the bearer token alone.
            var request = new HttpRequestMessage()
            {
                RequestUri = fullRoute,
                Method = HttpMethod.Post,
            };
            request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
            using (var response = await httpClient.SendAsync(request))
            {
                var valid = ValidateResponse(response);

                if (valid.IsFailure)
                {
                    return valid.Convert<ResourceRegistrationResultDto>(null);
                }

                var result = await response.Content.ReadAsStringAsync();

                var registration = JsonConvert.DeserializeObject<ResourceRegistrationResultDto>(result);

                return CommandResult.Success(registration);
            }
        }

        /// <summary>
        /// Instantiate a new client to connect with identity using client's identity API information.
        /// </summary>
        /// <param name="objectContextAsync"></param>
        /// <returns></returns>
        /// <exception cref="Exception"></exception>
        private async Task<HttpClient> CreateIdentityClient(IObjectContextAsync objectContextAsync)
        {
            var litmosApiUrl = await _productParameterRepository.ReadByNameAsync(objectContextAsync, "IdentityApi.BaseUrl");

            // Every request route in this class is relative ("api/users", "connect/token", and so
            // on). They only resolve when the base URL is absolute, so an unparsable or relative
            // value stops client creation with an exception rather than failing later on each
            // request.
            if (!Uri.TryCreate(litmosApiUrl.StringValue, UriKind.Absolute, out var baseUrl))
            {
                throw new Exception("Invalid IdentityApi.BaseUrl");
            }

            // it is a static instance in here
            return _httpClientFactory.GetStaticInstance(baseUrl, true, null);
        }

        /// <summary>
        /// Evaluate the whether the API response come back a successful or failed activity.
        /// </summary>
        /// <param name="response"></param>
        /// <returns></returns>
        private CommandResult ValidateResponse(HttpResponseMessage response)
        {
            if (!response.IsSuccessStatusCode)
            {
                return CommandResult.Failure($"{IdentityResponseError} Url: '{response.RequestMessage.RequestUri}'. Code: '{(int)response.StatusCode}'. Reason: '{response.ReasonPhrase}'.");
            }

            return CommandResult.Success();
        }

        /// <summary>
        /// Obtains a FHIR launch context token using the provided access token and optional launch context parameters from the request header.
        /// Can contain any parameter or combination of parameters given in other header Id-Launch-X
        /// </summary>
        /// <param name="objectContextAsync">Object context for database operations.</param>
        /// <param name="accessToken">The access token for authorization.</param>
        /// <param name="launchContext">Dynamic launch context informaion.</param>
        /// <returns>A FHIR launch context token response.</returns>
        public async Task<CommandResult<SmartFhirLaunchContextResponseDto>> GetSmartFhirLaunchContextToken(IObjectContextAsync objectContextAsync, string accessToken, Dictionary<string, string> launchContext)
        {
            var httpClient = await GetClient(objectContextAsync);
            var fullRoute = new Uri("api/ehr-smart-launch", UriKind.Relative);
            var request = new HttpRequestMessage()
            {
                RequestUri = fullRoute,
                Method = HttpMethod.Post,
                Content = new StringContent(JsonConvert.SerializeObject(launchContext), Encoding.UTF8, "application/json")
            };
            request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
            using (var response = await httpClient.SendAsync(request))
            {
                var valid = ValidateResponse(response);
                if (valid.IsFailure)
                {
                    return valid.Convert<SmartFhirLaunchContextResponseDto>(null);
                }
                var result = await response.Content.ReadAsStringAsync();
                var registration = JsonConvert.DeserializeObject<SmartFhirLaunchContextResponseDto>(result);
                return (CommandResult<SmartFhirLaunchContextResponseDto>)registration;
            }
        }

        /// <summary>
        /// Initiates a Push Authorization Request (PAR) to the identity provider and returns the fully-qualified URL for authorizing the request
        /// </summary>
        /// <param name="objectContextAsync">Object context for database operations.</param>
        /// <param name="basicAuth">Base64 encoded "{clientID}:{clientPassword}" to be specified in the Authorization header as Basic type.
        /// Encoding: Encoding.GetEncoding("ISO-8859-1").GetBytes(toBeEncoded)
        /// Please reference https://tools.ietf.org/html/rfc7617
        /// (Example: Basic SGk6VGhlcmUh, where SGk6VGhlcmUh is the Base64 encoded Hi:There!)</param>
        /// <param name="clientId">The registered client ID of the relying application.</param>
        /// <param name="redirectUri">The OAuth-conformant URL of the relying application to which the identity provider should redirect after
        /// returning the Access Token.</param>
        /// <param name="username">The account username to use for authentication when directing the URL.</param>
        /// <returns>A response containing a fully conformed and qualified authentication URL to be used for authorization.</returns>
        public async Task<CommandResult<string>> CreateParRequestAsync(IObjectContextAsync objectContextAsync, string basicAuth, string clientId, string redirectUri, string username)
        {
            var httpClient = await GetClient(objectContextAsync);
            var fullRoute = new Uri("connect/par", UriKind.Relative);
            var parameters = new Dictionary<string, string>
            {
                { "client_id", clientId },
                { "redirect_uri", redirectUri },
                { "scope", "openid profile email" },
                { "state", new NameFormatGeneralValues().GenerateRandomString(50) },
                { "response_type", "code" },
                { "login_hint", username },
                { "post_logout_redirect_uri", redirectUri },
                { "prompt", "login" }
            };
            _log.Debug($"Par Request url: {fullRoute}");
            var parameterString = new StringBuilder();
            foreach (var key in parameters.Keys)
            {
                parameterString.Append("'" + key + "': '" + parameters[key] + "', ");
            }
            _log.Debug($"Par Request Parameters: {parameterString.ToString()}");
            var content = new FormUrlEncodedContent(parameters);
            var request = new HttpRequestMessage(HttpMethod.Post, fullRoute) { Content = content };
            // basicAuth must already be the Base64 "id:secret" token. Only the "Basic" scheme is
            // added here, and the value is not encoded again.
            request.Headers.Authorization = new AuthenticationHeaderValue("Basic", basicAuth);
            using (var response = await httpClient.SendAsync(request))
            {
                var valid = ValidateResponse(response);
                if (valid.IsFailure)
                {
                    // Failure details are logged before the result is converted, because the
                    // converted result carries no response body.
                    _log.Debug($"Par Request Failure: {valid.ValidationResult.Errors.ItemsToString()}");
                    return valid.Convert<string>(null);
                }
                var result = await response.Content.ReadAsStringAsync();
                var pushedAuthenticationRequestResponse = JsonConvert.DeserializeObject<PushedAuthenticationRequestResponseDto>(result);
                var authorizationUrl = $"{new Uri(httpClient.BaseAddress, "connect/authorize")}?client_id={clientId}&request_uri={HttpUtility.UrlEncode(pushedAuthenticationRequestResponse.RequestUri)}";
                _log.Debug($"Par Request Returned URL {authorizationUrl}");
                return (CommandResult<string>)authorizationUrl;
            }
        }
    }

    /// <summary>
    /// A dynamic launch parameter value.
    /// </summary>
    public class DynamicLaunchParameterValue
    {
        /// <summary>
        /// The parameter id.
        /// </summary>
        public Guid Id { get; set; }
        /// <summary>
        /// The returned value.
        /// </summary>
        public string ReturnedValue { get; set; } 
    }
}
