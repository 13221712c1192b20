using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Threading.Tasks;
using AppService.Caching.InMemory;
using AppService.Frameworks.Validation;
using FrameworkBO.Server.Interfaces.Identity;
using FrameworkBO.Util.NameFormat;
using cyviRix.Framework.Interfaces;
using cyviRix.Framework.Util;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.Repositories.Interfaces;
using cyviRix.FrameworkBO.Services.IntegrationPartner;
using cyviRix.FrameworkBO.Services.License.Interfaces;
using cyviRix.FrameworkBO.Services.License.Models;
using cyviRix.FrameworkBO.WebServices.RestClients.PlatformServices.DTO;
using cyviRix.Prm.BusinessObject;
using log4net;
using Neo.Core;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace FrameworkBO.Server.Identity
{
    /// <summary>
    /// Drives a fixed sequence of registration steps for the health-data interface; each step is
    /// checked first and only performed when missing, so the sequence can be rerun after a partial
    /// failure.
    /// </summary>
    public class FhirRegistrationService : IFhirRegistrationService
    {
        private readonly ILog _log = Logging.GetLogger("PRMAppServer.IdentityRegistrationTask");
        private readonly ICloverleafDiscoveryApiRepository _cloverleafDiscoveryApiRepository;
        private readonly IIdentityService _identityService;
        private readonly IProductParameterRepository _productParameterRepository;
        private readonly IAppServerDbContext _dbContextProvider;
        private readonly IRegistrationCustomerLicenseService _registrationCustomerLicenseService;
        public const string FhirHash = "9E5940BC-D2F3-4164-84C6-DB76F0AFCC35";

        public FhirRegistrationService(IAppServerDbContext dbContextProvider, IProductParameterRepository productParameterRepository, IRegistrationCustomerLicenseService registrationCustomerLicenseService, ICloverleafDiscoveryApiRepository cloverleafDiscoveryApiRepository, IIdentityService identityService)
        {
            var dataManager = new DralanoCache();
            _dbContextProvider = dbContextProvider;
            _identityService = identityService;
            _cloverleafDiscoveryApiRepository = cloverleafDiscoveryApiRepository;
            _productParameterRepository = productParameterRepository;
            _registrationCustomerLicenseService = registrationCustomerLicenseService;

        }
        /// <summary>
        /// Returns the steps completed so far, in order. The first step that fails stops the run
        /// and the partial list is returned. Exceptions are logged and never propagated, so callers
        /// only ever see a (possibly short) list.
        /// </summary>
        public async Task<List<RegistrationStep>> GetRegistrationSteps(ObjectContext objectContext, FhirRegistrationData data)
        {
            List<RegistrationStep> stepsCompleted = new List<RegistrationStep>();
            try
            {
                //1. Check If Registered With Identity
                string clientId = await _identityService.GetCustomersIdentityClientID(objectContext);
                // The license is read before any registration, but it is only acted on after the
                // identity and API resource steps. An unlicensed server therefore still registers
                // both before stopping.
                bool isLicensed = IsLicensedForFhir();
                if (!string.IsNullOrWhiteSpace(clientId))
                {
                    stepsCompleted.Add(RegistrationStep.Identity_Registration_Completed);
                    _log.Info($"CHECK: {RegistrationStep.Identity_Registration_Completed.ToDescriptionString()} ({clientId})");
                }
                else
                {
                    _log.Info($"CHECK: Identity not previously registered");
                    // The client id is re-read after registering, so the discovery check and the
                    // save below use the newly registered id.
                    if (await RegisterIdentity(objectContext))
                    {
                        clientId = await _identityService.GetCustomersIdentityClientID(objectContext);
                        stepsCompleted.Add(RegistrationStep.Identity_Registration_Completed);
                        _log.Info($"REGISTRATION: {RegistrationStep.Identity_Registration_Completed.ToDescriptionString()}");
                    }
                    else
                        return stepsCompleted;
                }

                //2. Check If API Resource Registered With Identity
                string apiResourceUrl = await _identityService.GetApiResourceUrl(objectContext);
                if (!string.IsNullOrWhiteSpace(apiResourceUrl))
                {
                    stepsCompleted.Add(RegistrationStep.Identity_API_Registration_Completed);
                    _log.Info($"CHECK: {RegistrationStep.Identity_API_Registration_Completed.ToDescriptionString()} ({apiResourceUrl})");
                }
                else
                {
                    _log.Info($"CHECK: Identity API resource not previously registered");
                    if (await RegisterApiResource(objectContext))
                    {
                        stepsCompleted.Add(RegistrationStep.Identity_API_Registration_Completed);
                        _log.Info($"REGISTRATION: {RegistrationStep.Identity_API_Registration_Completed.ToDescriptionString()}");
                    }
                    else
                        return stepsCompleted;
                }

                //3. Verify License for Fhir
                if (isLicensed)
                {
                    stepsCompleted.Add(RegistrationStep.Licence_For_FHIR_Completed);
                    _log.Info($"CHECK: {RegistrationStep.Licence_For_FHIR_Completed.ToDescriptionString()}");
                }
                else
                {
                    return stepsCompleted; //Return we are not licensed for this
                }

                // A null or unset registration type ends the run after licensing, so the discovery
                // and courier steps need saved partner data.
                if (data == null || data.Type == RegistrationType.NotSet)
                {
                    _log.Info($"CHECK: No Integration Partner Configuration Saved");
                    return stepsCompleted;
                }

                var apiAccessToken = await _identityService.GetDralanoIdentityAccessToken(objectContext);
                // The token result is used without checking for failure; a failed token reaches
                // the discovery calls as whatever Result holds.
                string accessToken = apiAccessToken.Result;
                string courierName = "";
                string courierServerUrl = "";
                string courierServerPort = "";

                //4. Check If Registered With Cloverleaf Discovery
                if (await _cloverleafDiscoveryApiRepository.RegisteredClientResourceExists(objectContext, accessToken, clientId))
                {
                    stepsCompleted.Add(RegistrationStep.Remote_Discovery_Registration_Completed);
                    _log.Info($"CHECK: {RegistrationStep.Remote_Discovery_Registration_Completed.ToDescriptionString()} ({clientId})");
                }
                else
                {
                    // Only InternalDev gets a generated 18-character lowercase courier name. Other
                    // types pass an empty name, and an empty name makes the discovery registration
                    // return no server URL or port.
                    courierName = data.Type == RegistrationType.InternalDev ? new NameFormatGeneralValues().GenerateRandomString(18).ToLower() : "";

                    if (!string.IsNullOrWhiteSpace(courierName))
                        _log.Info($"New Courier Name: {courierName}");

                    // The database user is created before the remote registration. If the remote
                    // call then fails, the user already exists, and the next run calls the
                    // procedure again.
                    if (!CreateFhirDbUser(objectContext))
                        return stepsCompleted;

                    (bool registerSuccess, string serverUrl, string serverPort) = await RegisterCloverleafDiscovery(objectContext, accessToken, clientId, courierName);
                    courierServerUrl = serverUrl;
                    courierServerPort = serverPort;

                    if (registerSuccess)
                    {
                        stepsCompleted.Add(RegistrationStep.Remote_Discovery_Registration_Completed);
                        _log.Info($"REGISTRATION: {RegistrationStep.Remote_Discovery_Registration_Completed.ToDescriptionString()}");
                    }
                    else
                        return stepsCompleted;
                }

                // A stored config text counts as already generated and saved. Both completion
                // steps are recorded without regenerating it.
                if (!string.IsNullOrWhiteSpace(data.CourierConfigText) && (data.Type == (RegistrationType.InternalDev)))
                {
                    stepsCompleted.Add(RegistrationStep.Generation_Of_Courier_Config_Completed);
                    stepsCompleted.Add(RegistrationStep.Save_Courier_Config_To_Webshare_Completed);

                    _log.Info($"CHECK: {RegistrationStep.Generation_Of_Courier_Config_Completed.ToDescriptionString()}");
                    _log.Info($"CourierConfiguration Text:{Environment.NewLine}{data.CourierConfigText}{Environment.NewLine}");
                }
                else if (string.IsNullOrWhiteSpace(data.CourierConfigText) && data.Type == RegistrationType.InternalDev)
                {
                    //GENERATE COURIER CONFIGURATION HERE IF InternalDev
                    if (GenerateCourierConfiguration(data, courierName, courierServerUrl, courierServerPort))
                    {
                        stepsCompleted.Add(RegistrationStep.Generation_Of_Courier_Config_Completed);
                        stepsCompleted.Add(RegistrationStep.Save_Courier_Config_To_Webshare_Completed);
                        _log.Info($"REGISTRATION: {RegistrationStep.Generation_Of_Courier_Config_Completed.ToDescriptionString()}");
                    }
                }
                else if (data.Type == RegistrationType.TestDev)
                {
                    stepsCompleted.Add(RegistrationStep.Generation_Of_Courier_Config_Skipped);
                    stepsCompleted.Add(RegistrationStep.Save_Courier_Config_To_Webshare_Completed);
                    _log.Info($"CHECK: {RegistrationStep.Generation_Of_Courier_Config_Skipped.ToDescriptionString()}");
                }
            }
            catch (Exception ex)
            {
                _log.Error($"Unexpected Excpetion Get Registration Steps:{Environment.NewLine}{ex}{Environment.NewLine}");
            }
            return stepsCompleted;
        }

        /// <summary>
        /// Identity registration is triggered by asking for an access token, not by a dedicated
        /// register call. Success is judged only by the token result.
        /// </summary>
        private async Task<bool> RegisterIdentity(ObjectContext objectContext)
        {
            try
            {
                var registrationResult = await _identityService.GetDralanoIdentityAccessToken(objectContext);

                if (registrationResult.IsFailure)
                {
                    _log.Error($"Identity Registration Error: {registrationResult.GetErrorDescription()}  Validation Errors:{registrationResult.GetValidationResultErrorMessages()}");
                }
                else
                {
                    // The client id is read back only for the log line.
                    string clientId = await _identityService.GetCustomersIdentityClientID(objectContext);
                    _log.Info($"New Identity ClientId ({clientId})");
                }
                return registrationResult.IsSuccess;
            }
            catch (Exception ex)
            {
                _log.Error($"Unexpected Excpetion Registering Identity:{Environment.NewLine}{ex}{Environment.NewLine}");
            }

            return false;
        }

        private async Task<bool> RegisterApiResource(ObjectContext objectContext)
        {
            try
            {
                var registrationResult = await _identityService.RegisterIdentityApiResource(objectContext);

                if (registrationResult.IsFailure)
                {
                    _log.Error($"Identity Resource API Registration Error: {registrationResult.GetErrorDescription()}  Validation Errors:{registrationResult.GetValidationResultErrorMessages()}");
                }
                else
                {
                    string apiResourceUrl = await _identityService.GetApiResourceUrl(objectContext);
                    _log.Info($"New API Resource URL ({apiResourceUrl})");
                }
                return registrationResult.IsSuccess;
            }
            catch (Exception ex)
            {
                _log.Error($"Unexpected Excpetion Registering API Resource:{Environment.NewLine}{ex}{Environment.NewLine}");
            }

            return false;
        }

        /// <summary>
        /// Returns (success, server URL, server port). URL and port are empty when no courier name
        /// was given, or on an exception.
        /// </summary>
        private async Task<(bool, string, string)> RegisterCloverleafDiscovery(ObjectContext objectContext, string accessToken, string clientId, string courierName)
        {
            try
            {
                var registrationResult = await _cloverleafDiscoveryApiRepository.SaveClientResource(objectContext, accessToken, clientId, courierName);

                if (registrationResult.IsFailure)
                {
                    _log.Error($"Cloverleaf Discovery Registration Error: {registrationResult.GetErrorDescription()}  Validation Errors:{registrationResult.GetValidationResultErrorMessages()}");
                }

                // Result is read even when the save failed. Null data throws here, and the catch
                // then turns that into (false, "", "").
                CloverleafDiscoveryClientResourceResponseDto registrationResultData = registrationResult.Result;
                _log.Info($"New Cloverleaf Discovery Client Resource ID ({registrationResultData.ClientResourceID})");
                if (string.IsNullOrWhiteSpace(courierName))
                {
                    return (registrationResult.IsSuccess, "", "");
                }
                else
                {
                    _log.Info($"New Courier Discovery Server URL: ({registrationResultData.CourierServerInstance.CourierServerInstanceURI})");
                    _log.Info($"New Courier Discovery Server PORT: ({registrationResultData.CourierServerInstance.CourierServerInstanceRegistrationPort})");
                    return (registrationResult.IsSuccess, registrationResultData.CourierServerInstance.CourierServerInstanceURI, registrationResultData.CourierServerInstance.CourierServerInstanceRegistrationPort);
                }
            }
            catch (Exception ex)
            {
                _log.Error($"Unexpected Exception Registering Cloverleaf Discovery:{Environment.NewLine}{ex}{Environment.NewLine}");
            }
            return (false, "", "");
        }

        /// <summary>
        /// Returns true only when a config text was produced. When the data fails validation,
        /// CourierConfigText is set to an empty string and false is returned.
        /// </summary>
        private bool GenerateCourierConfiguration(FhirRegistrationData data, string courierName, string courierServerUrl, string courierServerPort)
        {
            try
            {
                string courierConfig = "";
                if (data.Type == RegistrationType.InternalDev && IsCourierConfigDataValid(data))
                {
                    // Produces key=value lines joined by Environment.NewLine, with no trailing
                    // newline after the port. Values are inserted as-is, so a value that contains
                    // a newline or "=" changes the line structure.
                    courierConfig =
                    $@"client_name={data.FacilityName}{Environment.NewLine}" +
                    $@"client_address={data.FacilityAddress}{Environment.NewLine}" +
                    $@"client_city={data.FacilityCity}{Environment.NewLine}" +

                    $@"contact_name={data.ContactName}{Environment.NewLine}" +
                    $@"contact_email={data.ContactEmail}{Environment.NewLine}" +
                    $@"contact_phone={data.ContactPhone}{Environment.NewLine}" +

                    $@"courier_name={courierName}{Environment.NewLine}" +
                    $@"entered_url={courierServerUrl}{Environment.NewLine}" +
                    $@"entered_port={courierServerPort}";
                }
                data.CourierConfigText = courierConfig;
                return !string.IsNullOrEmpty(courierConfig);
            }
            catch (Exception ex)
            {
                _log.Error($"Unexpected Exception Generating Courier Config File:{Environment.NewLine}{ex}{Environment.NewLine}");
            }
            return false;
        }

        /// <summary>
        /// Collects every missing field before logging them together, so a single log entry lists
        /// all the problems.
        /// </summary>
        private bool IsCourierConfigDataValid(FhirRegistrationData data)
        {
            try
            {
                List<string> errors = new List<string>();
                // A null argument is recorded, but the following checks still dereference data,
                // which throws. The catch then returns false.
                if (data == null)
                {
                    errors.Add("FhirRegistrationData is null");
                }
                if (string.IsNullOrWhiteSpace(data.ContactEmail))
                {
                    errors.Add("ContactEmail is empty");
                }
                if (string.IsNullOrWhiteSpace(data.ContactName))
                {
                    errors.Add("ContactName is empty");
                }
                if (string.IsNullOrWhiteSpace(data.ContactPhone))
                {
                    errors.Add("ContactPhone is empty");
                }
                if (string.IsNullOrWhiteSpace(data.FacilityAddress))
                {
                    errors.Add("FacilityAddress is empty");
                }
                if (string.IsNullOrWhiteSpace(data.FacilityCity))
                {
                    errors.Add("FacilityCity is empty");
                }
                if (string.IsNullOrWhiteSpace(data.FacilityName))
                {
                    errors.Add("FacilityName is empty");
                }

                if (errors.Count > 0)
                {
                    _log.Error($"Invalid Courier Data:{Environment.NewLine}{string.Join(Environment.NewLine, errors)}{Environment.NewLine}");
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                _log.Error($"Unexpected Exception Is Courier Config Data Valid:{Environment.NewLine}{ex}{Environment.NewLine}");
            }
            return false;
        }

        /// <summary>
        /// Synchronous; it blocks on the async repository call through .Result. It uses its own
        /// "Identity" object context rather than the caller's.
        /// </summary>
        public bool IsLicensedForFhir()
        {
            try
            {
                using (var objCtx = _dbContextProvider.GetDefaultObjectContext("Identity"))
                {
                    var productParameterLicenseFile = _productParameterRepository.ReadByNameAsync(objCtx, "FHIR.License").Result;
                    // A missing "FHIR.License" parameter counts as unlicensed rather than as an
                    // error that is thrown.
                    if (productParameterLicenseFile == null)
                    {
                        _log.Error("No code to check for FHIR Licensing");
                        return false;
                    }
                    RegistrationCustomerLicenseResponse data = _registrationCustomerLicenseService.ReadAsset(productParameterLicenseFile.StringValue);
                    if (data == null)
                        return false;
                    return data.IsLicenced;
                }
            }
            catch (Exception ex)
            {
                _log.Error($"Unexpected Exception Is License For FHIR:{Environment.NewLine}{ex}{Environment.NewLine}");
            }

            return false;
        }

        /// <summary>
        /// Seeds identity and API resource parameters from the JSON stored in
        /// "FHIR.TestRegistration", then runs the steps as TestDev. This only happens when no
        /// identity client id exists yet; otherwise it returns null.
        /// </summary>
        public async Task<FhirRegistrationData> CreateTestRegistration(ObjectContext objectContext)
        {
            try
            {
                //1. Check If Registered With Identity
                string clientId = await _identityService.GetCustomersIdentityClientID(objectContext);
                var pp = await _productParameterRepository.ReadByNameAsync(objectContext, "FHIR.TestRegistration");
                if (string.IsNullOrWhiteSpace(clientId) && pp != null)
                {
                    string assignParam = pp.StringValue;
                    if (string.IsNullOrEmpty(assignParam))
                        return null;
                    var registrationData = new FhirRegistrationData();
                    // The JSON must hold ClientId, ClientSecret, ApiResourceName,
                    // ApiResourceSecret and ApiResourceUrl. A missing key makes the indexer return
                    // null, and ToString then throws, which returns null after any earlier keys
                    // have already been written.
                    var o = JsonConvert.DeserializeObject<JObject>(assignParam);
                    cyviRix.Prm.BusinessObject.ListProductParameter.SetParameterValue(objectContext, SystemGuid.IdentityApiDralanoClientId, o["ClientId"].ToString(), false);
                    cyviRix.Prm.BusinessObject.ListProductParameter.SetParameterValue(objectContext, SystemGuid.IdentityApiDralanoClientSecret, o["ClientSecret"].ToString(), false);
                    cyviRix.Prm.BusinessObject.ListProductParameter.SetParameterValue(objectContext, SystemGuid.ProductParameter_FHIRApiResourceName, o["ApiResourceName"].ToString(), false);
                    cyviRix.Prm.BusinessObject.ListProductParameter.SetParameterValue(objectContext, SystemGuid.ProductParameter_FHIRApiResourceSecret, o["ApiResourceSecret"].ToString(), false);
                    cyviRix.Prm.BusinessObject.ListProductParameter.SetParameterValue(objectContext, SystemGuid.ProductParameter_FHIRApiResourceUrl, o["ApiResourceUrl"].ToString(), false);

                    registrationData.Type = RegistrationType.TestDev;
                    // TestDev data has no courier config text, so the run ends with the config
                    // generation marked as skipped.
                    registrationData.RegistrationSteps = await GetRegistrationSteps(objectContext, registrationData);
                    return registrationData;
                }
            }
            catch (Exception ex)
            {
                _log.Error($"Unexpected Exception Creating Test FHIR Regisitration:{Environment.NewLine}{ex}{Environment.NewLine}");
                return null;
            }
            return null;
        }

        /// <summary>
        /// Connects straight to the PRM database through the repository's connection string rather
        /// than the passed context, which goes unused. It runs the parameterless "CreateFhirUser"
        /// stored procedure. Any SQL error is logged and returned as false.
        /// </summary>
        private bool CreateFhirDbUser(IObjectContextAsync objectContext)
        {
            try
            {
                using (SqlConnection connection = new SqlConnection(_productParameterRepository.AppServerDbContext.PrmServerContext.PrmDatabase.ConnectString))
                {
                    connection.Open();
                    using (SqlCommand sqlCommand = new SqlCommand("CreateFhirUser", connection))
                    {
                        sqlCommand.CommandType = System.Data.CommandType.StoredProcedure;
                        sqlCommand.ExecuteNonQuery();
                    }
                    connection.Close();
                }
                return true;
            }
            catch (Exception ex)
            {
                _log.Error($"Unexpected Exception Creating FHIR DB User:{Environment.NewLine}{ex}{Environment.NewLine}");
            }
            return false;
        }
    }
}
