/*
 * Fetches current outage notifications from a remote notification service and caches them in a
 * product parameter row. GetAsync first tries GetCachedStatus, which returns the stored JSON only
 * if it was saved within the refresh interval. On a miss, it builds the request URL from a base
 * URL parameter, has the connectivity helper attach a bearer token and send the request, and
 * groups the reply by level. It then writes the result back through Update with the current time.
 * A failure anywhere on that path ends in an empty result that is returned but not cached.
 */
using AppService.Core.Models.SystemStatus;
using Ardalis.GuardClauses;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.Repositories.Interfaces;
using cyviRix.FrameworkBO.Repositories.Models;
using cyviRix.FrameworkBO.Repositories.ProductParameters;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using Neo.Framework;
using Newtonsoft.Json;
using System;
using System.Net.Http;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using System.Web;
using FrameworkBO.Server.Interfaces.SystemStatus;
using System.Linq;
using AppService.Frameworks.Validation;
using FrameworkBO.Server.Interfaces.Identity;
using System.Net.Http.Headers;


namespace FrameworkBO.Server.SystemStatus
{
    public class SystemStatusOutageAccess : ISystemStatusOutageAccess
    {
        /// <summary>
        /// The first parameter holds the service base URL; the second holds the cached JSON and the
        /// time it was saved.
        /// </summary>
        public const string _parameterName_URL = "SystemStatus.Outages.URL";
        public const string _parameterName_LastStatus = "SystemStatus.Outages";
        public const string _globalNotificationType = "Dralano";
        public const string _httpAction = "notifications/department-name/support";
        /// <summary>
        /// A cached status older than this many minutes is ignored and fetched again.
        /// </summary>
        public const int _cachedStatusRefreshIntervalMinutes = 5;
        private IProductParameterRepository _productParameterRepository;
        private IAppServerDbContext _dbContextProvider;
        private ISystemStatusOutageAccessConnectivity _systemStatusOutageAccessConnectivity;

        public ISystemStatusOutageAccessConnectivity systemStatusOutageAccessConnectivity
        {
            get { return _systemStatusOutageAccessConnectivity; }
            set { _systemStatusOutageAccessConnectivity = value; }
        }

        public SystemStatusOutageAccess(
            IProductParameterRepository productParameterRepository, 
            IAppServerDbContext appServerDbContext,
            ISystemStatusOutageAccessConnectivity systemStatusOutageAccessConnectivity)
        {
            _productParameterRepository = productParameterRepository;
            _dbContextProvider = appServerDbContext;
            _systemStatusOutageAccessConnectivity = systemStatusOutageAccessConnectivity;
        }

        public async Task<SystemStatusOutageDetails> GetAsync(IObjectContextAsync objectContext)
        {
            // A fresh cache hit returns at once, with no URL read and no network call.
            var cachedStatus = GetCachedStatus();
            if (cachedStatus != null)
            {
                return cachedStatus;
            }

            ProductParameterDto productParameterDto = await _productParameterRepository.ReadByNameAsync(objectContext, _parameterName_URL);
            SystemStatusOutageDetails systemStatus = await ConvertToSystemStatusOutageDetails(objectContext, productParameterDto);

            // Null covers several cases: no usable URL, failed authentication, a failed or empty
            // response, and unparsable JSON. The empty object returned then is not written to the
            // cache, so the next call fetches again.
            if (systemStatus == null)
            {
                systemStatus = new SystemStatusOutageDetails();
            }
            else
            {
                // Only a successfully parsed result is cached, stamped with the current time.
                Update(systemStatus);
            }

            return systemStatus;
        }

        /// <summary>
        /// Uses its own object context, not the caller's. Returns null when the row is missing, its
        /// JSON is empty, it has no time value or the time is too old. It also returns null when
        /// reading or parsing throws.
        /// </summary>
        public SystemStatusOutageDetails GetCachedStatus()
        {
            using (ObjectContext objectContext = _dbContextProvider.GetDefaultObjectContext("SystemStatusOutageAccess.GetCachedStatus"))
            {
                try
                {
                    ListProductParameter listProductParameter = new ListProductParameterFactory(objectContext).FindFirst("ParameterName = {0}", _parameterName_LastStatus);
                    if (listProductParameter != null)
                    {
                        if (!string.IsNullOrEmpty(listProductParameter.StringValue))
                        {
                            if (listProductParameter.DateTimeValueNull.HasValue)
                            {
                                // Example: a row saved 4 minutes ago is newer than now minus 5
                                // minutes, so it is used; a row saved 6 minutes ago is not, so
                                // null is returned. Local time is used both here and in Update.
                                if (listProductParameter.DateTimeValue > DateTime.Now.AddMinutes(-1 * _cachedStatusRefreshIntervalMinutes))
                                {
                                    return JsonConvert.DeserializeObject<SystemStatusOutageDetails>(listProductParameter.StringValue);
                                }
                            }
                        }
                    }
                }
                catch (Exception)
                {
                    return null;
                }

                return null;
            }
        }

        /// <summary>
        /// Writes the status JSON and the current local time into the cache row. Any exception
        /// during the lookup, create or save is swallowed, and the method returns without telling
        /// the caller.
        /// </summary>
        public void Update(SystemStatusOutageDetails outagesDto)
        {
            Guard.Against.Null(outagesDto, nameof(outagesDto));

            if(outagesDto == null)
            {
                throw new ArgumentException("outageDetails is required");
            }
            using (ObjectContext objectContext = _dbContextProvider.GetDefaultObjectContext("SystemStatusOutageAccess.GetCachedStatus"))
            {
                try
                {
                    ListProductParameter listProductParameter = new ListProductParameterFactory(objectContext).FindFirst("ParameterName = {0}", _parameterName_LastStatus);
                    if (listProductParameter == null)
                    {
                        // Created under a fixed system GUID only when no row with this name is
                        // found; otherwise the found row is overwritten.
                        listProductParameter = objectContext.CreateObject<ListProductParameter>(SystemGuid.ProductParameterSystemStatusOutages);
                        listProductParameter.ParameterName = _parameterName_LastStatus;
                    }

                    string outagesJson = JsonConvert.SerializeObject(outagesDto);
                    listProductParameter.StringValue = outagesJson;
                    listProductParameter.DateTimeValue = DateTime.Now;
                    objectContext.SaveChanges(true);
                }
                catch (Exception)
                {
                    return;
                }
            }
        }

        /// <summary>
        /// Maps the remote reply into three outage lists, keeping only Text. A LevelText equal to
        /// the ApplicationIsDown enum name goes to Critical, the literal "Information" goes to
        /// Caution, and ApplicationIsAvailable goes to Restored. Any other level is dropped. The
        /// bare catch turns any error, including the authentication exception from
        /// GetCurrentGlobalNotifications, into null.
        /// </summary>
        private async Task<SystemStatusOutageDetails> ConvertToSystemStatusOutageDetails(IObjectContextAsync objectContext, ProductParameterDto productParameterDto)
        {
            string url = FormatUrl(productParameterDto);
            if (url == null)
            {
                return null;
            }

            try {
                string json = await GetCurrentGlobalNotifications(objectContext, url);
                // A null or empty body, as returned for a non-success status, skips parsing and
                // falls through to null.
                if (!string.IsNullOrEmpty(json))
                {
                    GetByTypeQueryResult response = JsonConvert.DeserializeObject<GetByTypeQueryResult>(json);
                    return new SystemStatusOutageDetails()
                    {
                        Critical = response.Notifications
                            .Where(n => n.LevelText == SystemStatusOutageType.ApplicationIsDown.ToString())
                            .Select(x => new SystemStatusOutageDetail()
                            {
                                OutageStatusLevel = SystemStatusOutageType.ApplicationIsDown,
                                Text = x.Text
                            }).ToList(),
                        Caution = response.Notifications
                            .Where(n => n.LevelText == "Information")
                            .Select(x => new SystemStatusOutageDetail()
                            {
                                OutageStatusLevel = SystemStatusOutageType.Caution,
                                Text = x.Text
                            }).ToList(),
                        Restored = response.Notifications
                            .Where(n => n.LevelText == SystemStatusOutageType.ApplicationIsAvailable.ToString())
                            .Select(x => new SystemStatusOutageDetail()
                            {
                                OutageStatusLevel = SystemStatusOutageType.ApplicationIsAvailable,
                                Text = x.Text
                            }).ToList()
                    };
                }
            }
            catch {}

            return null;
        }

        /// <summary>
        /// Returns null unless the parameter exists and its value starts with "http" in any letter
        /// case. Otherwise a base value B becomes B + "/" + the URL-encoded notification type +
        /// "/notifications/department-name/support", with B used as is.
        /// </summary>
        private string FormatUrl(ProductParameterDto productParameterDto)
        {
            if (productParameterDto == null 
                || string.IsNullOrEmpty(productParameterDto.StringValue) 
                || !productParameterDto.StringValue.StartsWith("http", StringComparison.CurrentCultureIgnoreCase)) 
            {
                return null;
            }

            return productParameterDto.StringValue + "/" + HttpUtility.UrlEncode(_globalNotificationType) + "/" + _httpAction;
        }

        private async Task<string> GetCurrentGlobalNotifications(IObjectContextAsync objectContext, string url) 
        {
            // A new client is created for each fetch, so the bearer header set on it applies only
            // to this request.
            var client = GetHttpClient();

            if (await _systemStatusOutageAccessConnectivity.AttachAuthentificationHeader(objectContext, client))
            {
                HttpRequestMessage request = GetHttpRequest(url);
                return await _systemStatusOutageAccessConnectivity.GetHttpResponseStringAsync(request, client);
            }
            else
            {
                // Caught in ConvertToSystemStatusOutageDetails, so an authentication failure ends
                // in an empty status instead of reaching the caller.
                throw new Exception("Failed to authenticate with the identity server");
            }
        }

        public HttpClient GetHttpClient() {
            var httpClientHandler = new WebRequestHandler();
            // The callback accepts the server certificate only when there are no SSL policy
            // errors.
            httpClientHandler.ServerCertificateValidationCallback += (object sender, X509Certificate certificate, System.Security.Cryptography.X509Certificates.X509Chain chain, SslPolicyErrors errors) => errors == SslPolicyErrors.None;

            return new HttpClient(httpClientHandler);
        }

        public HttpRequestMessage GetHttpRequest(string url) {
            return new HttpRequestMessage(HttpMethod.Get, url);
        }
    }
}
