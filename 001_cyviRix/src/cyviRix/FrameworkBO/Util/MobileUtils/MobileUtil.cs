using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using ApplicationServer.Interfaces;
using FrameworkBO.MobileLogging;
using FrameworkBO.WebServices;
using cyviRix.Framework.Context;
using cyviRix.Framework.Interfaces;
using cyviRix.Framework.Util;
using cyviRix.Prm.BusinessObject;
using cyviRix.FrameworkBO.Interfaces;
using log4net;
using Neo.Core;
using Newtonsoft.Json;

namespace cyviRix.FrameworkBO.Util.MobileUtils
{
    /// <summary>
    /// The mobile util.
    /// </summary>
    public class MobileUtil : IMobileUtil
    {
        /// <summary>
        /// The optout email url core.
        /// </summary>
        public const string OPTOUTEMAIL_URL_CORE = "portal/v2/optoutemail";

        /// <summary>
        /// The _registration svc.
        /// </summary>
        private readonly IRegistrationSvc _registrationSvc;

        /// <summary>
        /// The _server runtime context repository.
        /// </summary>
        private readonly IServerRuntimeContextRepository _serverRuntimeContextRepository;

        /// <summary>
        /// Initializes a new instance of the <see cref="MobileUtil"/> class.
        /// </summary>
        public MobileUtil()
            : this(new RegistrationSvc(), new ServerRuntimeContextRepository())
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MobileUtil"/> class.
        /// </summary>
        /// <param name="registrationSvc">
        /// The registration svc.
        /// </param>
        /// <param name="serverRuntimeContextRepository">
        /// The server runtime context repository.
        /// </param>
        public MobileUtil(IRegistrationSvc registrationSvc, IServerRuntimeContextRepository serverRuntimeContextRepository)
        {
            this._registrationSvc = registrationSvc;
            this._serverRuntimeContextRepository = serverRuntimeContextRepository;
        }

        /// <summary>
        /// Gets the GatewayUrl making sure it has the ending '/'.
        /// </summary>
        /// <returns>
        /// the gateway url
        /// </returns>
        public string GetGatewayUrl()
        {
            // Reads the settings from the current runtime context on every call, so a settings
            // change takes effect without rebuilding this object.
            MobileApiSettings mobileApiSettings = this._serverRuntimeContextRepository.CurrentRuntimeContext.MobileAPISettings;
            string gatewayUrl = mobileApiSettings.GatewayUrl;
            // A null or empty gateway URL yields an empty string rather than "/", so callers can
            // test for an unconfigured gateway with IsNullOrEmpty.
            if (string.IsNullOrEmpty(gatewayUrl))
            {
                return string.Empty;
            }

            if (gatewayUrl.Substring(gatewayUrl.Length - 1, 1) != "/")
            {
                gatewayUrl += "/";
            }

            return gatewayUrl;
        }

        /// <summary>
        /// The get friendly statement login url.
        /// </summary>
        /// <param name="clientId">
        /// The client id.
        /// </param>
        /// <returns>
        /// The <see cref="string"/>.
        /// </returns>
        public string GetFriendlyStatementLoginUrl(string clientId)
        {
            MobileApiSettings mobileApiSettings = this._serverRuntimeContextRepository.CurrentRuntimeContext.MobileAPISettings;
            // Empty is returned when either the gateway or the client id is missing, so no
            // half-formed link such as "/portal/v2/viewstatements/" is produced.
            if (string.IsNullOrEmpty(mobileApiSettings.GatewayUrl) || string.IsNullOrEmpty(clientId))
            {
                return string.Empty;
            }

            string url = string.Format("{0}/portal/v2/viewstatements/{1}", mobileApiSettings.GatewayUrl, clientId);

            return url;
        }

        /// <summary>
        /// The get friendly opt out email url.
        /// </summary>
        /// <param name="clientId">
        /// The client id.
        /// </param>
        /// <returns>
        /// The <see cref="string"/>.
        /// </returns>
        public string GetFriendlyOptOutEmailUrl(string clientId)
        {
            MobileApiSettings mobileApiSettings = this._serverRuntimeContextRepository.CurrentRuntimeContext.MobileAPISettings;
            if (string.IsNullOrEmpty(mobileApiSettings.GatewayUrl) || string.IsNullOrEmpty(clientId))
            {
                return string.Empty;
            }

            // Builds "{gateway}/portal/v2/optoutemail/{clientId}" from the public constant, so the
            // path stays the same as anywhere else that uses OPTOUTEMAIL_URL_CORE.
            string url = string.Format("{0}/{1}/{2}", mobileApiSettings.GatewayUrl, OPTOUTEMAIL_URL_CORE, clientId);

            return url;
        }

        /// <summary>
        /// The get base patient portal url.
        /// </summary>
        /// <param name="clientId">
        /// The client id.
        /// </param>
        /// <returns>
        /// The <see cref="string"/>.
        /// </returns>
        public string GetBasePatientPortalUrl(string clientId)
        {
            MobileApiSettings mobileApiSettings = this._serverRuntimeContextRepository.CurrentRuntimeContext.MobileAPISettings;
            if (string.IsNullOrEmpty(mobileApiSettings.GatewayUrl) || string.IsNullOrEmpty(clientId))
            {
                return string.Empty;
            }

            // Same empty-input rule as the other portal links; the result has the form
            // "{gateway}/portal/home/{clientId}".
            string url = string.Format("{0}/portal/home/{1}", mobileApiSettings.GatewayUrl, clientId);
            return url;
        }

        /// <summary>
        /// Gets the app server base url.
        /// </summary>
        /// <param name="clientId">The client id.</param>
        /// <returns>the base app server url</returns>
        public string GetAppServerBaseUrl(string clientId)
        {
            // Blocks on .Result, so the calling thread waits for the gateway response and any
            // network failure comes out as an AggregateException.
            using (HttpClient httpClient = new HttpClient())
            {
                httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

                MobileApiSettings mobileApiSettings = this._serverRuntimeContextRepository.CurrentRuntimeContext.MobileAPISettings;
                // Unlike the portal links, there is no empty check here, so an empty gateway or
                // client id still sends a request to a relative URL.
                string restUrl = string.Format("{0}/api/appserviceconfig/{1}", mobileApiSettings.GatewayUrl, clientId);
                HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Get, restUrl);
                // The gateway requires the API key as a request header; the Accept header above
                // asks for JSON, which the success branch parses.
                request.Headers.Add("ApiKey", mobileApiSettings.ApiKey);

                var response = httpClient.SendAsync(request).Result;
                HttpContent content = response.Content;
                string responseString = content.ReadAsStringAsync().Result;
                // Any status other than 200 yields an empty string and the body is ignored; on
                // 200, a missing AzureRelayAppServerUrl property gives null.
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    return (string)JsonConvert.DeserializeObject<dynamic>(responseString)["AzureRelayAppServerUrl"];
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Gets the job server web api base url.
        /// </summary>
        /// <param name="objectContext">The object context.</param>
        /// <returns>the base job server url</returns>
        public string GetJobServerWebApiBaseUrl(ObjectContext objectContext)
        {
            string jobServerWebApiBaseUrl = null;
            ListAppServerFactory listAppServerFactory = new ListAppServerFactory(objectContext);
            // Only the first app server row of type 'JobEngine' is used; with no such row the
            // method returns null, not an empty string.
            ListAppServer listAppServer = listAppServerFactory.FindFirst("Type = 'JobEngine'");
            if (listAppServer != null)
            {
                MobileApiSettings mobileApiSettings = this._serverRuntimeContextRepository.CurrentRuntimeContext.MobileAPISettings;
                string jobWebApiBasePort = (listAppServer.Port + 2).ToString();
                string jobServerName = listAppServer.AppServerName;
                jobServerWebApiBaseUrl = string.Format("http{0}://{1}:{2}", mobileApiSettings.Ssl ? "s" : "", jobServerName, jobWebApiBasePort);
            }

            return jobServerWebApiBaseUrl;
        }

        /// <summary>
        /// Gets client id
        /// </summary>
        /// <param name="context">
        /// The DB context.
        /// </param>
        /// <returns>
        /// The <see cref="string"/>.
        /// </returns>
        public static string GetClientIdFromPrm(IDBContext context)
        {
            // Creates a fresh MobileUtil with default services and disposes the object context
            // once the client id has been read.
            using (ObjectContext objectContext = context.GetObjectContext("GetClientId"))
            {
                return new MobileUtil().GetClientId(objectContext);
            }
        }
        
        /// <summary>
        /// The get client id.
        /// </summary>
        /// <param name="objectContext">
        /// The object context.
        /// </param>
        /// <returns>
        /// The <see cref="string"/>.
        /// </returns>
        public string GetClientId(ObjectContext objectContext)
        {
            RegistrationInfo registrationInfo = this._registrationSvc.GetRegistrationInfo(objectContext);
            // Missing registration info counts as a test license with no customer number.
            string customerNumber = registrationInfo?.CustomerNumber;
            bool isTestLicense = registrationInfo == null || registrationInfo.TestLicense;
            string gatewayId = this._serverRuntimeContextRepository.CurrentRuntimeContext.MobileAPISettings?.GatewayId;
            return GetClientId(customerNumber, isTestLicense, gatewayId);
        }

        /// <summary>
        /// The get client id.
        /// </summary>
        /// <param name="customerNumber">
        /// The customer number.
        /// </param>
        /// <param name="isTestLicense">
        /// The is test license.
        /// </param>
        /// <param name="gatewayId">
        /// The gateway id.
        /// </param>
        /// <returns>
        /// The <see cref="string"/>.
        /// </returns>
        private string GetClientId(string customerNumber, bool isTestLicense, string gatewayId)
        {
            string clientId = customerNumber;

            // A non-blank gateway id wins when the customer number is blank, is "test" in any
            // case, or the license is a test license.
            if (!string.IsNullOrWhiteSpace(gatewayId) && (string.IsNullOrWhiteSpace(clientId) || clientId.Equals("test", StringComparison.CurrentCultureIgnoreCase) || isTestLicense))
            {
                clientId = gatewayId;
            }
            else if (isTestLicense)
            {
                clientId = this.GetTestClientId(clientId);
            }

            return clientId;
        }

        /// <summary>
        /// The get client id from registration info.
        /// </summary>
        /// <param name="registrationInfo">
        /// The registration info.
        /// </param>
        /// <returns>
        /// The get client id from registration info
        /// </returns>
        public string GetClientIdFromRegistrationInfo(RegistrationInfoDto registrationInfo)
        {
            // Passes no gateway id, so the result depends only on the registration data; any
            // gateway override is applied later by StandardizeServiceConfiguration.
            return this.GetClientId(registrationInfo.CustomerNumber, registrationInfo.IsTestLicense, null);
        }

        /// <summary>
        /// The get test client id.
        /// </summary>
        /// <param name="customerNumber">
        /// The customer number.
        /// </param>
        /// <returns>
        /// The get test client id
        /// </returns>
        public string GetTestClientId(string customerNumber)
        {
            return customerNumber + "t";
        }

        /// <summary>
        /// The gets the registration info
        /// </summary>
        /// <param name="logger">
        /// The logger
        /// </param>
        /// <param name="serverRuntimeContext">
        /// The server runtime context
        /// </param>
        /// <param name="parameters">
        /// List that contains user name and password 
        /// </param>
        /// <returns>
        /// registrationsettingsdto
        /// </returns>
        public RegistrationInfoDto GetRegistrationInfo(ILog logger, IServerRuntimeContext serverRuntimeContext, object[] parameters)
        {
            RegistrationInfoDto registrationInfoDto;
            // With fewer than two parameters the server's own connection is used; otherwise the
            // first two entries are taken as user name and password.
            if (parameters == null || parameters.Length < 2)
            {
                registrationInfoDto = this.GetRegistrationSettings(logger, serverRuntimeContext.DBConnection);
            }
            else
            {
                // Both entries must be non-null strings, because "as string" gives null for
                // anything else and Trim would then throw.
                string user = (parameters[0] as string).Trim();
                string password = (parameters[1] as string).Trim();
                DBContext loginContext = new DBContext(user, password);
                
                // A login with explicit credentials always passes true to override the job engine
                // flag.
                registrationInfoDto = this.GetRegistrationSettings(logger, loginContext, true);
            }

            return registrationInfoDto;
        }

        /// <summary>
        /// The gets the registration settings
        /// </summary>
        /// <param name="logger">
        /// The logger
        /// </param>
        /// <param name="dbContext">
        /// The db context
        /// </param>
        /// <param name="overrideJobEngine">
        /// Whether to override the Job Engine flag
        /// </param>
        /// <returns>
        /// registrationInfoDto
        /// </returns>
        private RegistrationInfoDto GetRegistrationSettings(ILog logger, IDBContext dbContext, bool overrideJobEngine = false)
        {
            var registrationSettings = _registrationSvc.GetRegistrationSettings(dbContext, overrideJobEngine);
            var info = GetClientIdFromRegistrationInfo(registrationSettings);
            Logging.LogMessage(logger, $"Found client ID for Mobile WebAPI REST Service: {info}");
            
            // Only logs when this server is not the job engine; the settings are returned either
            // way and the caller decides what to run.
            if (!registrationSettings.IsJobEngineRunning)
            {
                Logging.LogMessage(logger, $"Not running Mobile REST service for client ID: {info} because this app server is not the job engine");
            }

            return registrationSettings;
        }

        /// <summary>
        /// The gets the registration settings
        /// </summary>
        /// <param name="mobileApiSettings">
        /// The mobile Api settings
        /// </param>
        /// <param name="registrationInfoDto">
        /// The registration info
        /// </param>
        /// <param name="logger">
        /// The logger
        /// </param>
        /// <param name="mobileLogger">
        /// The logger
        /// </param>
        /// <returns>
        /// serviceconfiguration
        /// </returns>
        public ServiceConfiguration CreateServiceConfiguration(MobileApiSettings mobileApiSettings, RegistrationInfoDto registrationInfoDto, ILog logger = null, IMobileLog mobileLogger = null)
        {
            // ApiKey and GatewayApiKey are upper-cased, so both must be non-null or this
            // initializer throws.
            var serviceConfiguration = new ServiceConfiguration
            {
                RegisteredClient = new ServiceConfiguration.RegisteredClientId
                {
                    ClientId = this.GetClientIdFromRegistrationInfo(registrationInfoDto),
                    CustomerName = registrationInfoDto.CustomerName,
                    DatabaseName = registrationInfoDto.DatabaseName,
                    ServerName = registrationInfoDto.ServerName,
                    ShouldRegisterWithGateway = registrationInfoDto.IsJobEngineRunning
                },

                ApiKey = mobileApiSettings.ApiKey.ToUpper(),
                ServerHostName = mobileApiSettings.ServerHostName,
                DefaultDomain = mobileApiSettings.DefaultDomain,
                GatewayId = mobileApiSettings.GatewayId,
                GatewayApiKey = mobileApiSettings.GatewayApiKey.ToUpper(),
                GatewayUrl = mobileApiSettings.GatewayUrl,
                JwtAudience = mobileApiSettings.JwtAudience,
                JwtPrivateKey = mobileApiSettings.JwtPrivateKey,
                JwtTimeoutDays = mobileApiSettings.JwtTimeoutDays,
                Port = mobileApiSettings.Port,
                Ssl = mobileApiSettings.Ssl,
                ServiceDescription = string.Empty,
                ServiceDisplayName = string.Empty,
                ServiceName = string.Empty,
                RenewalIntervalMinutes = mobileApiSettings.RenewalIntervalMinutes != 0 ? mobileApiSettings.RenewalIntervalMinutes : 10,
                AzureRelayEnabled = mobileApiSettings.EnableAzureRelay,
                PracticeState = mobileApiSettings.PracticeState,
                RegisterCom = string.Empty,
                AzureRelayMonitorEnabled = mobileApiSettings.AzureRelayMonitorEnabled,
                ServiceBusConnectivityMode = mobileApiSettings.ServiceBusConnectivityMode,
                PrmWebOverrideUrl = mobileApiSettings.PrmWebOverrideUrl,
                EnableG3 = mobileApiSettings.EnableG3
            };

            // Fills defaults and applies the gateway id override after the client id has been set
            // from registration data.
            this.StandardizeServiceConfiguration(serviceConfiguration, null, logger, mobileLogger);
            return serviceConfiguration;
        }

        /// <summary>
        /// The standardize service configuration
        /// </summary>
        /// <param name="configuration">
        /// The configuration
        /// </param>
        /// <param name="relaySettingsOverride">
        /// The relay Settings Override
        /// </param>
        /// <param name="logger">
        /// The logger
        /// </param>
        /// <param name="mobileLogger">
        /// The logger
        /// </param>
        public void StandardizeServiceConfiguration(ServiceConfiguration configuration, RelayServerSettings relaySettingsOverride = null, ILog logger = null, IMobileLog mobileLogger = null)
        {
            // A blank host name falls back to this machine's name.
            configuration.ServerHostName = !string.IsNullOrWhiteSpace(configuration.ServerHostName) ? configuration.ServerHostName : Environment.MachineName;

            if (relaySettingsOverride != null)
            {
                configuration.AzureRelayEnabled = relaySettingsOverride.ServiceBusHostEnabled;
                configuration.RelayAuthIssuerName = relaySettingsOverride.RelayAuthIssuerName;
                configuration.RelayAuthIssuerSecret = relaySettingsOverride.RelayAuthIssuerSecret;
                configuration.RelayHostUrl = relaySettingsOverride.RelayHostUrl;
            }

            // A random gateway id is made only when none is configured and the client id is blank
            // or begins with "test".
            if (string.IsNullOrWhiteSpace(configuration.GatewayId))
            {
                if (string.IsNullOrWhiteSpace(configuration.RegisteredClient.ClientId) || configuration.RegisteredClient.ClientId.StartsWith("test", StringComparison.InvariantCultureIgnoreCase))
                {
                    // Random.Next excludes its upper bound, so the value lies between 222000 and
                    // 222998 and becomes an id such as "222451t".
                    var int6Number = new Random().Next(222000, 222999);
                    configuration.GatewayId = this.GetTestClientId(int6Number.ToString());
                    string message = "Generating random client ID for Mobile WebAPI REST Server: " + configuration.GatewayId;
                    // The mobile logger is preferred; the log4net logger is used only when no
                    // mobile logger is given, and with neither nothing is logged.
                    if (mobileLogger != null)
                    {
                        mobileLogger.Message(message);
                    }
                    else if (logger != null)
                    {
                        Logging.LogMessage(logger, message);
                    }
                }
            }

            // A configured or generated gateway id always replaces the client id, ignoring case,
            // so the last value set here is what registers with the gateway.
            if (!string.IsNullOrWhiteSpace(configuration.GatewayId) &&
                !configuration.GatewayId.Equals(configuration.RegisteredClient.ClientId, StringComparison.InvariantCultureIgnoreCase))
            {
                configuration.RegisteredClient.ClientId = configuration.GatewayId;
                string message = "Using override for client ID for Mobile WebAPI REST Server: " + configuration.GatewayId;
                if (mobileLogger != null)
                {
                    mobileLogger.Message(message);
                }
                else if (logger != null)
                {
                    Logging.LogMessage(logger, message);
                }
            }
        }
    }
}
