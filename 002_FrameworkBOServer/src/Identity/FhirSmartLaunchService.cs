/*
 * Builds a SMART on FHIR launch URL for a configured add-in, or returns a failure result.
 * GetSmartFhirLaunchUrl checks licensing, opens an "Identity" object context, gathers the current
 * user, practice, patient and visit ids, and loads the add-in's configuration.
 * GetPreconfiguredParameterValues resolves configuration items tied to predefined fields through a
 * stored procedure. BuildLaunchParameters merges those values with static item values and the
 * standard SMART parameters. Parameters flagged as launch context are sent to the identity service
 * to obtain a launch id, while the rest are appended to the client URL's query string after iss
 * and launch.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Neo.Core;
using System.Text;
using FrameworkBO.Server.Interfaces.Identity;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.WebServices.RestClients.PlatformServices.DTO;
using cyviRix.FrameworkBO.Repositories.Interfaces;
using cyviRix.Prm.BusinessObject;
using AppService.Frameworks.Validation;
using AppService.Core.Models.AddIn;
using AppService.Core.Services.Users;
using System.Web;

namespace FrameworkBO.Server.Identity
{
    public class FhirSmartLaunchService : IFhirSmartLaunchService
    {
        private readonly IFhirRegistrationService _fhirRegistrationService;
        private readonly IAppServerDbContext _dbContextProvider;
        private readonly IProductParameterRepository _productParameterRepository;
        private readonly IIdentityService _identityService;
        private readonly IAddInFHIRClientService _addInFHIRClientService;
        private readonly ICurrentUserContext _currentUserContext;

        public const string NOT_LICENSED_MESSAGE = "This facility is not licened to use FHIR applications";

        public FhirSmartLaunchService(
            IProductParameterRepository productParameterRepository,
            IFhirRegistrationService fhirRegistrationService,
            IAppServerDbContext dbContextProvider,
            IIdentityService identityService,
            IAddInFHIRClientService addInFHIRClientService,
            ICurrentUserContext currentUserContext)
        {
            _productParameterRepository = productParameterRepository;
            _fhirRegistrationService = fhirRegistrationService;
            _dbContextProvider = dbContextProvider;
            _addInFHIRClientService = addInFHIRClientService;
            _identityService = identityService;
            _currentUserContext = currentUserContext;
        }

        public async Task<CommandResult<string>> GetSmartFhirLaunchUrl(string addInId, string patientId = null, string visitId = null)
        {
            if (_fhirRegistrationService.IsLicensedForFhir())
            {
                using (var objectContext = _dbContextProvider.GetDefaultObjectContext("Identity"))
                {
                    var providerId = Guid.Empty;
                    var userId = Guid.Empty;
                    var currentUserUid = _currentUserContext.CurrentUser.UserId;
                    // Provider and user ids both come from the current user's id, so "provider"
                    // and "user" typed fields resolve to the same value.
                    providerId = _currentUserContext.CurrentUser.UserId;
                    userId = _currentUserContext.CurrentUser.UserId;

                    var practiceId = Guid.Empty;

                    // Missing practice settings leave practiceId empty, which later suppresses any
                    // practice-typed parameter row.
                    var practiceSettings = PracticeSettings.GetPracticeSettings(objectContext, true);
                    if (practiceSettings != null)
                        practiceId = practiceSettings.PracticeSettingsUid;

                    var patientIdGuid = Guid.Empty;
                    // A blank or unparsable id stays Guid.Empty, so patient-typed fields get no
                    // value. The patient parameter is still added when the configuration asks for
                    // patient context.
                    if (!string.IsNullOrWhiteSpace(patientId))
                        Guid.TryParse(patientId, out patientIdGuid);

                    var visitIdGuid = Guid.Empty;
                    if (!string.IsNullOrWhiteSpace(visitId))
                        Guid.TryParse(visitId, out visitIdGuid);

                    // The token is requested before the configuration checks, but its failure is
                    // only examined after them, so a missing configuration or empty URL is
                    // reported ahead of a token error.
                    var accessTokenResult = await _identityService.GetDralanoIdentityAccessToken(objectContext);
                    var addInConfig = GetFHIRClientAddInConfiguration(objectContext, new Guid(addInId));
                    if (addInConfig == null)
                        return CommandResult.Failure<string>("Linked App not configured");

                    if (String.IsNullOrWhiteSpace(addInConfig.ClientUrl))
                        return CommandResult.Failure<string>("Linked App configured URL is empty");


                    // A failed token result is converted to a failed string result and returned as
                    // is.
                    if (accessTokenResult.ConvertIfFailure<string>(out var convertedResult))
                        return convertedResult;

                    var siteUrl = addInConfig.ClientUrl;
                    var dynamicParameters = GetPreconfiguredParameterValues(objectContext, addInConfig.Items, providerId, userId, patientIdGuid, visitIdGuid, practiceId);
                    var fhirSmartStyleUrl = await GetFhirSmartStyleUrl(objectContext);
                    var parms = BuildLaunchParameters(dynamicParameters, addInConfig, patientIdGuid, visitIdGuid, fhirSmartStyleUrl);
                    // Only launch-context parameters go into the launch context token request;
                    // ToDictionary throws if two of them share a key.
                    var launchParms = parms.Where(p => p.IsLaunchParameter).ToDictionary(p => p.Key, p => p.Value);
                    var launchContextResponse = await _identityService.GetSmartFhirLaunchContextToken(objectContext, accessTokenResult.Result, launchParms);

                    if (launchContextResponse.ConvertIfFailure<string>(out convertedResult))
                        return convertedResult;

                    // The API resource URL becomes the iss value and is URL-encoded because it
                    // sits inside the query string.
                    var fhirServerBaseUrl = HttpUtility.UrlEncode(await _identityService.GetApiResourceUrl(objectContext));
                    var additionalParms = new StringBuilder();
                    // Non-launch parameters travel in the visible query string with their values
                    // URL-encoded and their keys appended as configured; for example key "theme"
                    // with value "dark blue" adds "&theme=dark+blue".
                    foreach (var launchParam in parms.Where(p => p.IsLaunchParameter == false))
                    {
                        additionalParms.Append("&" + launchParam.Key + "=" + HttpUtility.UrlEncode(launchParam.Value));
                    }

                    // The result has the form siteUrl?iss=<encoded base URL>&launch=<launch
                    // id><extra parameters>, with siteUrl used exactly as configured.
                    return $"{siteUrl}?iss={fhirServerBaseUrl}&launch={launchContextResponse.Result.Launch_UID}{additionalParms.ToString()}";
                }
            }
            else
            {
                return CommandResult.Failure<string>(NOT_LICENSED_MESSAGE);
            }
        }
        private async Task<string> GetFhirSmartStyleUrl(IObjectContextAsync objectContext)
        {
            // Reads the style URL from the product parameter named FHIR.Launch.SmartStyleUrl and
            // passes its StringValue on unchanged.
            var productParameter = await _productParameterRepository.ReadByNameAsync(objectContext, "FHIR.Launch.SmartStyleUrl");
            return productParameter.StringValue;
        }

        private FHIRClientConfiguration GetFHIRClientAddInConfiguration(ObjectContext objectContext, Guid addInUId)
        {
            return _addInFHIRClientService.SelectFHIRClientConfigurations(objectContext, addInUId);

        }

        /// <summary>
        /// Produces one parameter per configuration item in configuration order, then appends the
        /// standard SMART parameters. Each item's IsLaunchContext flag decides whether it is sent
        /// in the token request or in the URL.
        /// </summary>
        private List<UrlLaunchParamter> BuildLaunchParameters(List<DynamicLaunchParameter> dynamicParameters, FHIRClientConfiguration addInConfig, Guid patientId, Guid visitId, string smartStyleUrl)
        {
            var parms = new List<UrlLaunchParamter>();
            foreach (var item in addInConfig.Items)
            {
                // Items whose PredefinedKeyId is missing or not a Guid fall through to their own
                // static Value.
                Guid.TryParse(item.PredefinedKeyId, out var predefinedKeyId);
                string value = null;
                if (predefinedKeyId != Guid.Empty)
                {
                    // Looks up the value resolved by the stored procedure whose Id matches this
                    // item's key. No match or a blank value yields an empty string, so the key is
                    // still sent.
                    value = dynamicParameters.Where(d => d.Id == predefinedKeyId)?.FirstOrDefault()?.Value;
                    if (String.IsNullOrWhiteSpace(value))
                        value = "";
                    parms.Add(new UrlLaunchParamter(item.CustomKey, value, item.IsLaunchContext));
                }
                else
                {
                    value = item.Value;
                    if (String.IsNullOrWhiteSpace(value))
                        value = "";
                    parms.Add(new UrlLaunchParamter(item.CustomKey, value, item.IsLaunchContext));
                }
            }

            // required/recommended launch parameters
            parms.Add(new UrlLaunchParamter("smart_style_url", smartStyleUrl, true));
            // need_patient_banner is added only when the banner is allowed, so its value is always
            // "True".
            if (addInConfig.AllowPatientBanner)
                parms.Add(new UrlLaunchParamter("need_patient_banner", addInConfig.AllowPatientBanner.ToString(), true));

            // patient and encounter carry the ids passed to GetSmartFhirLaunchUrl in Guid string
            // form, and both are launch parameters.
            if (addInConfig.PatientContext)
                parms.Add(new UrlLaunchParamter("patient", patientId.ToString(), true));

            if (addInConfig.VisitContext)
                parms.Add(new UrlLaunchParamter("encounter", visitId.ToString(), true));


            return parms;
        }
        private List<DynamicLaunchParameter> GetPreconfiguredParameterValues(ObjectContext objectContext, List<FHIRClientConfigurationItem> configItems, Guid providerId, Guid userId, Guid patientId, Guid visitId, Guid practiceId)
        {
            var launchFields = ListFhirLaunchParameterField.GetListFhirLaunchParameterFields(objectContext, true);

            var dataTable = new DataTable();
            dataTable.Columns.Add("FhirLaunchParameterFieldUid", typeof(Guid));
            dataTable.Columns.Add("FhirLaunchParameterValueUid", typeof(Guid));

            foreach (var configItem in configItems.Where(c => c.PredefinedKeyId != null && c.PredefinedKeyId.Trim() != ""))
            {
                Guid.TryParse(configItem.PredefinedKeyId, out var fhirLaunchParameterFieldUid);
                var predefinedKeyType = "";

                // A key that does not parse leaves the type empty, and an unknown field uid gives
                // null, which the switch treats as empty.
                if (fhirLaunchParameterFieldUid != Guid.Empty)
                    predefinedKeyType = launchFields?.Where(f => f.FhirLaunchParameterFieldUid == fhirLaunchParameterFieldUid)?.FirstOrDefault()?.ContextType;

                // Context types compare case-insensitively. A type outside these five, or an empty
                // context id, adds no row, so that item later gets an empty value. For example, a
                // field with ContextType "Visit" and a known visit id adds the row (field uid,
                // visit id).
                switch ((predefinedKeyType ?? "").ToLower())
                {
                    case "patient":
                        if (patientId != Guid.Empty)
                            dataTable.Rows.Add(fhirLaunchParameterFieldUid, patientId);
                        break;
                    case "provider":
                        if (providerId != Guid.Empty)
                            dataTable.Rows.Add(fhirLaunchParameterFieldUid, providerId);
                        break;
                    case "user":
                        if (userId != Guid.Empty)
                            dataTable.Rows.Add(fhirLaunchParameterFieldUid, userId);
                        break;
                    case "practice":
                        if (practiceId != Guid.Empty)
                            dataTable.Rows.Add(fhirLaunchParameterFieldUid, practiceId);
                        break;
                    case "visit":
                        if (visitId != Guid.Empty)
                            dataTable.Rows.Add(fhirLaunchParameterFieldUid, visitId);
                        break;
                }
            }

            var results = objectContext.GetObjects("Fhir_GetFhirLaunchParameterData", "@parameters", dataTable);

            // An empty result yields an empty list, so BuildLaunchParameters' lookup simply finds
            // no match.
            if (results.Count <= 0)
                return new List<DynamicLaunchParameter>();

            return results.ToArray().Select(e => (DynamicLaunchParameter)e).ToList();
        }

        /// <summary>
        /// Immutable key/value pair for one URL parameter. IsLaunchParameter true routes it into
        /// the launch context token, and false routes it into the query string.
        /// </summary>
        private class UrlLaunchParamter
        {
            public UrlLaunchParamter(string key, string value, bool isLaunchParam)
            {
                Key = key;
                Value = value;
                IsLaunchParameter = isLaunchParam;
            }
            public string Key { get; }
            public string Value { get; }
            public bool IsLaunchParameter { get; }
        }
    }
}
