/*
 * Registers a client resource with an external discovery HTTP API for a given client id, and
 * avoids a duplicate by searching for an existing resource first. SaveClientResource asks
 * BuildCloverleafDiscoveryResourceRequest for a request, which comes back with no URI when the
 * search finds a match; in that case the existing resource is fetched and returned. Otherwise the
 * request's query string comes from an XML product parameter template, chosen by matching this
 * server's fully qualified name against per-setting regular expressions and then filled with the
 * client id, courier name and a generated JDBC string. All calls share one HttpClient, built from
 * the BaseUrl product parameter and cached under ClientCacheKey, with requests using relative URIs
 * against it.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.NetworkInformation;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Xml;
using AppService.Caching.InMemory;
using AppService.Core.Http;
using AppService.Frameworks.Validation;
using FrameworkBO.Server.Interfaces.Identity;
using static cyviRix.Framework.Util.Logging;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.Repositories.Interfaces;
using cyviRix.FrameworkBO.Repositories.Models;
using cyviRix.FrameworkBO.WebServices.RestClients.PlatformServices.DTO;
using log4net;
using Neo.Core;
using Newtonsoft.Json;
using cyviRix.Framework.Util;

namespace FrameworkBO.Server.Identity
{
    public class CloverleafDiscoveryApiRepository : ICloverleafDiscoveryApiRepository
    {
        public const string ClientCacheKey = "CloverleafDiscoveryApi.Client";

        private const string ResponseError = "CloverleafDiscoveryApi Response Error.";

        private readonly IDralanoCache _dralanoCache;
        private readonly IHttpClientFactory _httpClientFactory;
        private readonly ILog _log = Logging.GetLogger("PRMAppServer.IdentityRegistrationTask");
        private readonly IProductParameterRepository _productParameterRepository;

        /// <summary>
        /// The cache and the parameter repository are created here rather than injected; only the
        /// HTTP client factory and the database context come from the caller.
        /// </summary>
        public CloverleafDiscoveryApiRepository(IHttpClientFactory httpClientFactory, IAppServerDbContext dbContextProvider)
        {
            _dralanoCache = new DralanoCache();
            _httpClientFactory = httpClientFactory;
            _productParameterRepository = new Repositories.ProductParameters.ProductParameterRepository(dbContextProvider);
        }

        /// <summary>
        /// Returns false both when the search call fails and when it finds no match, so a failing
        /// API looks the same as an unregistered client.
        /// </summary>
        public async Task<bool> RegisteredClientResourceExists(IObjectContextAsync objectContextAsync, string accessToken, string clientId)
        {
            var result = await GetRegisteredClientResource(objectContextAsync, accessToken, clientId);
            if (result.IsFailure) return false;
            return result.Result != null;
        }

        /// <summary>
        /// The search returns an array, and only its first element is used; an empty array yields
        /// Success with a null Result.
        /// </summary>
        private async Task<CommandResult<CloverleafDiscoveryClientResourceResponseDto>> GetRegisteredClientResource(IObjectContextAsync objectContextAsync, string accessToken, string clientId)
        {
            var urlResource = $"api/client-resource/search/query?ExternalClientID={clientId}";

            var client = await GetClient(objectContextAsync);
            
            var request = new HttpRequestMessage
            {
                RequestUri = new Uri(urlResource, UriKind.Relative),
                Method = HttpMethod.Post
            };

            request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
            
            using (var response = await client.SendAsync(request))
            {
                // ValidateResponse only checks the status, so on success the body is deserialized
                // again here into the array type.
                var result = ValidateResponse<CloverleafDiscoveryClientResourceResponseDto>(response);
                if (result.IsFailure) return result;

                return CommandResult.Success(JsonConvert
                    .DeserializeObject<CloverleafDiscoveryClientResourceResponseDto[]>(
                        await response.Content.ReadAsStringAsync()).FirstOrDefault());
            }
        }

        /// <summary>
        /// When the resource already exists, the returned request has no URI, and this path runs
        /// the search a second time to return the existing record instead of creating one.
        /// </summary>
        public async Task<CommandResult<CloverleafDiscoveryClientResourceResponseDto>> SaveClientResource(
            IObjectContextAsync objectContextAsync, string accessToken, string clientId, string couriername)
        {
            var request = await BuildCloverleafDiscoveryResourceRequest(objectContextAsync, 
                accessToken, clientId, couriername);
            if (request.RequestUri == null) return await GetRegisteredClientResource(objectContextAsync, accessToken, clientId);

            using (var response = await (await GetClient(objectContextAsync)).SendAsync(request))
            {
                var result = ValidateResponse<CloverleafDiscoveryClientResourceResponseDto>(response);
                if (result.IsFailure) return result;
                var resultObject = JsonConvert.DeserializeObject<CloverleafDiscoveryClientResourceResponseDto>(await response.Content.ReadAsStringAsync());
                // The courier name is read from the response object only when a courier name was
                // passed in.
                _log.Info($"Cloverleaf Discovery Client Recource ({resultObject.ClientResourceID}) was created for client ({resultObject.ExternalClientID})" + 
                    (!string.IsNullOrWhiteSpace(couriername) ? $" with courier ({resultObject.Courier.CourierName})" : ""));
                return CommandResult.Success(resultObject);
            }
        }

        /// <summary>
        /// The request is given its URI and POST method only when no resource is registered, and a
        /// null RequestUri is how the caller detects the existing-resource case; the bearer header
        /// is set in both cases.
        /// </summary>
        private async Task<HttpRequestMessage> BuildCloverleafDiscoveryResourceRequest(IObjectContextAsync objectContextAsync, string accessToken, string clientId, string courierName)
        {
            string urlBase = "api/client-resource";

            var request = new HttpRequestMessage();
            if (!await RegisteredClientResourceExists(objectContextAsync, accessToken, clientId))
            {
                var bodyTemplate =
                    await FillCloverleafDiscoveryParametersDomainSetting(objectContextAsync, clientId, courierName);
                request.RequestUri = new Uri(urlBase + "?" + bodyTemplate, UriKind.Relative);
                request.Method = HttpMethod.Post;
            }
            request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);

            return request;
        }

        /// <summary>
        /// The placeholders {{clientId}}, {{courierName}} and {{jdbc}} are replaced literally, and
        /// a missing courier name becomes an empty string; the filled template is used as a query
        /// string, not as a body.
        /// </summary>
        private async Task<string> FillCloverleafDiscoveryParametersDomainSetting(IObjectContextAsync objectContextAsync, string clientId, string courierName = "")
        {
            var bodyTemplate = await GetCloverleafDiscoveryParametersDomainSettingFormat(objectContextAsync, !string.IsNullOrWhiteSpace(courierName));
            _log.Info($"Server FQDN used to select CloverleafDiscovery parameters setting template selected to create client resource:{Environment.NewLine}{bodyTemplate}{Environment.NewLine}");

            var jdbc = BuildJdbcConnectionString(objectContextAsync, clientId);
            bodyTemplate = bodyTemplate
                .Replace("{{clientId}}", clientId)
                .Replace("{{courierName}}", courierName)
                .Replace("{{jdbc}}", jdbc);
            
            return bodyTemplate;
        }

        /// <summary>
        /// A non-blank courier name selects the courier settings, and a missing parameter row
        /// yields an empty format.
        /// </summary>
        private async Task<string> GetCloverleafDiscoveryParametersDomainSettingFormat(IObjectContextAsync objectContextAsync, bool useCourier)
        {
            string fqdn = GetServerFQDN();
            _log.Info($"Server FQDN used to select CloverleafDiscovery parameters setting template: ({fqdn})");

            var parameterFormat = await _productParameterRepository.ReadByNameAsync(objectContextAsync,
                "CloverleafDiscovery.DomainSetting");
            var formatXml = new System.Xml.Serialization.XmlSerializer(
                typeof(CloverleafDiscoveryDomainSettingsDto));
            var format = "";
            if (parameterFormat != null)
            {
                // DTD processing is prohibited and no resolver is set, so the XML cannot pull in
                // external entities.
                using (TextReader reader = new StringReader(parameterFormat.XmlValue))
                using (var xmlReader = XmlReader.Create(reader, new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null }))
                {
                    var settings = (CloverleafDiscoveryDomainSettingsDto) formatXml.Deserialize(xmlReader);
                    // The first setting for the same courier flag whose regular expression matches
                    // the server name wins; only if none match does the first setting with a blank
                    // expression act as the default.
                    var setting = settings.Settings.Where(s => s.IsCourierSetting == useCourier && !string.IsNullOrWhiteSpace(s.FQDNRegularExpression) && Regex.IsMatch(fqdn, s.FQDNRegularExpression)).FirstOrDefault();
                    if (setting == null)
                        setting = settings.Settings.Where(s => 
                            s.IsCourierSetting == useCourier && string.IsNullOrWhiteSpace(s.FQDNRegularExpression)).FirstOrDefault();
                    format = setting.CloverleafDiscoveryParameterFormat;
                }
            }

            return format;
        }

        /// <summary>
        /// Server and database come from the repository's database context, the port is fixed at
        /// 1433, and the user name is "fhir_user_" plus the client id with hyphens turned into
        /// underscores; for example, "ab-cd" gives "fhir_user_ab_cd".
        /// </summary>
        private string BuildJdbcConnectionString(IObjectContextAsync objectContext, string clientId)
        {
            var database = _productParameterRepository.AppServerDbContext.DBContext.Database;
            var serverName = _productParameterRepository.AppServerDbContext.DBContext.Server;
            return $"jdbc:sqlserver://{serverName}:1433;databaseName={database};user=fhir_user_{clientId.Replace("-", "_")};password={clientId}";
        }

        /// <summary>
        /// Joins host and domain with a dot, so an empty domain name gives a result that ends in a
        /// trailing dot.
        /// </summary>
        private string GetServerFQDN()
        {
            var ipGlobalProperties = IPGlobalProperties.GetIPGlobalProperties();
            return $"{ipGlobalProperties.HostName}.{ipGlobalProperties.DomainName}";
        }
        
        /// <summary>
        /// The first call reads the base URL and stores the client with a policy that never
        /// expires, so a later change to the BaseUrl parameter has no effect on this cache.
        /// </summary>
        private async Task<HttpClient> GetClient(IObjectContextAsync objectContext)
        {
            var client = _dralanoCache.Get<HttpClient>(ClientCacheKey);

            if (client == null)
            {
                client = await CreateClient(objectContext);

                _dralanoCache.Add(ClientCacheKey, client, DralanoCache.GetForeverDisposableCachePolicy());
            }

            return client;
        }

        private async Task<HttpClient> CreateClient(IObjectContextAsync objectContextAsync)
        {
            var baseUrl =
                await _productParameterRepository.ReadByNameAsync(objectContextAsync, "CloverleafDiscoveryApi.BaseUrl");

            // A missing parameter row and a value that is not an absolute URI both throw, and
            // relative request URIs depend on this base address.
            if (baseUrl == null || !Uri.TryCreate(baseUrl.StringValue, UriKind.Absolute, out var url))
            {
                throw new Exception("Invalid CloverleafDiscoveryApi.BaseUrl");
            }

            return _httpClientFactory.GetStaticInstance(url);
        }
        
        /// <summary>
        /// The body is read only to build the failure message; on success the result holds
        /// default(T), and each caller deserializes the content itself.
        /// </summary>
        private CommandResult<T> ValidateResponse<T>(HttpResponseMessage response) where T : class
        {
            var responseContent = response.Content.ReadAsStringAsync().Result;

            if (!response.IsSuccessStatusCode)
            {
                return CommandResult.Failure<T>(
                    $"{ResponseError} Url: '{response.RequestMessage.RequestUri}'. Code: '{(int)response.StatusCode}'. Reason: '{responseContent}'.");
            }

            return CommandResult.Success<T>(default(T));
        }
    }
}
