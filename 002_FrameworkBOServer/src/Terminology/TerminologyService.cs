/*
 * Creates and reads sessions on an external terminology REST service, reads its echo/version
 * information, and maps returned codeable concepts into term and diagnosis DTOs. Each public call
 * opens an object context and decides between the standalone and regular service. That decision
 * uses the current user plus a cached flag. It then picks the matching auth header and a cached
 * HttpClient for that mode, and returns any auth failure before a request is made. Echo responses
 * are cached for 12 hours under one fixed key shared by both modes. Session creation fills in
 * missing request fields before posting, and calls echo only when the HCC default display setting
 * is requested.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using AppService.Caching.InMemory;
using AppService.Core.Exceptions;
using AppService.Core.Models.IMO.Error.Results;
using AppService.Core.Models.IMO.ImoProblem.Results;
using AppService.Core.Models.Users;
using AppService.Core.Services.Users;
using AppService.Frameworks.Core.Extensions;
using AppService.Frameworks.Validation;
using FrameworkBO.Server.Interfaces.Identity;
using FrameworkBO.Server.Interfaces.Security;
using FrameworkBO.Server.Interfaces.Terminology;
using FrameworkBO.Server.Interfaces.Versions;
using cyviRix.Framework.Interfaces;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.Interfaces.Caching;
using cyviRix.FrameworkBO.WebServices.RestClients;
using cyviRix.FrameworkBO.WebServices.RestClients.PlatformServices.Terminology;
using cyviRix.Prm.BusinessObject;
using log4net;
using Microsoft.Extensions.Caching.Memory;
using Neo;
using Neo.Core;
using FrameworkBO.Server.Interfaces.UserSettings;

namespace FrameworkBO.Server.Terminology
{
    public class TerminologyService : ITerminologyService
    {
        #region Fields

        private readonly ILog _log = cyviRix.Framework.Util.Logging.MyLogger;

        private readonly IHttpClientCache _httpClientCache;
        private readonly IIdentityService _identityService;
        private readonly IAppServerDbContext _appServerDbContext;
        private readonly ICurrentUserContext _currentUserContext;
        private readonly ILPPCache _ilppCache;
        private readonly IPrmCurrentUserSettingsRepository _currentUserSettingsRepository;

        private readonly IDralanoCache _dralanoCache;
        /// <summary>
        /// Built once per service instance, and only when a session request arrives without a
        /// ClientAppVersion.
        /// </summary>
        private readonly Lazy<string> _defaultAppVersion;
        public const string DefaultAppName = "Dralano ApplicationServer";
        public const string DefaultSiteId = "Dralano Generic Site";

        #endregion

        #region Constructors

        public TerminologyService(IIdentityService identityService,
            IAppServerDbContext appServerDbContext,
            ICurrentUserContext currentUserContext,
            IVersionService versionService,
            ILPPCache ilppCache,
            IHttpClientCache httpClientCache, 
            IPrmCurrentUserSettingsRepository currentUserSettingsRepository, IDralanoCache dralanoCache)
        {
            _identityService = identityService;
            _appServerDbContext = appServerDbContext;
            _currentUserContext = currentUserContext;
            _ilppCache = ilppCache;
            _httpClientCache = httpClientCache;
            _currentUserSettingsRepository = currentUserSettingsRepository;
            _dralanoCache = dralanoCache;
            // The lambda captures versionService instead of keeping it in a field, so the version
            // lookup runs at most once and only on demand.
            _defaultAppVersion = new Lazy<string>(() => versionService.GetPrmDllVersion().ToString());
        }
        #endregion

        #region public methods
        public async Task<CommandResult<PRM_SessionResponse>> CreateSession(SessionRequest sessionRequest)
        {
            using (ObjectContext objectContext = _appServerDbContext.GetDefaultObjectContext("TerminologyService"))
            {
                Lazy<ObjectContext> lazyOc = objectContext.ToStaticLazy();

                // This one flag drives the auth header, the HttpClient chosen from the cache and
                // the sessions resource used below, so all three stay in the same mode.
                bool useStandaloneService = await UseStandaloneService(lazyOc);

                CommandResult<AuthenticationHeaderValue> accessTokenResult = await GetAuthHeader(lazyOc,
                    useStandaloneService);
                // On auth failure the failure is carried over into the method's own result type
                // and returned early, so no HttpClient is fetched and no request is sent.
                if (accessTokenResult.ConvertIfFailure(out CommandResult<PRM_SessionResponse> result))
                {
                    return result;
                }

                HttpClient httpClient = await _httpClientCache.TerminologyClient(lazyOc, useStandaloneService);

                // Wrapped in Lazy<Task> so the echo request runs only if FillInBaseDefaults
                // actually awaits the version. With PRM_UseHccDefaultDisplayUserSetting false, no
                // echo call is made at all.
                var terminologyVersion = new Lazy<Task<System.Version>>(async () => GetVersion(await _GetEcho(httpClient, accessTokenResult.Result)));

                await FillInBaseDefaults(sessionRequest, terminologyVersion);

                var createResult = await httpClient.PostJson<PRM_SessionResponse>(
                    useStandaloneService ? ResourceProvider.StandaloneSessionsResource : ResourceProvider.SessionsResource,
                    sessionRequest,
                    accessTokenResult.Result);
                return createResult;
            }
        }

        public async Task<CommandResult<SessionResult>> GetSession(Guid sessionToken)
        {
            using (ObjectContext objectContext = _appServerDbContext.GetDefaultObjectContext("TerminologyService"))
            {
                Lazy<ObjectContext> lazyOc = objectContext.ToStaticLazy();

                bool useStandaloneService = await UseStandaloneService(lazyOc);

                CommandResult<AuthenticationHeaderValue> accessTokenResult = await GetAuthHeader(lazyOc,
                    useStandaloneService);
                if (accessTokenResult.ConvertIfFailure(out CommandResult<SessionResult> result))
                {
                    return result;
                }

                HttpClient httpClient = await _httpClientCache.TerminologyClient(lazyOc, useStandaloneService);

                // The token is formatted in the Guid's default hyphenated form, giving a URL such
                // as SessionsResource/xxxxxxxx-xxxx-xxxx-xxxx-xxxxxxxxxxxx.
                CommandResult<SessionResult> getResult = await httpClient.GetString<SessionResult>(
                    $"{ResourceProvider.SessionsResource}/{sessionToken}", accessTokenResult.Result);

                return getResult;
            }
        }

        /// <summary>
        /// An unparseable or null ApplicationVersion yields new Version(), which is 0.0. The empty
        /// EchoResponse produced by a failed echo therefore compares as the lowest possible
        /// version.
        /// </summary>
        public Version GetVersion(EchoResponse apiInfo)
        {
            if (!Version.TryParse(apiInfo.ApplicationVersion, out Version retVal))
            {
                return new Version();
            }
            
            return retVal;
        }
        
        public async Task<CommandResult<EchoResponse>> GetEcho()
        {
            using (ObjectContext objectContext = _appServerDbContext.GetDefaultObjectContext("TerminologyService"))
            {
                Lazy<ObjectContext> lazyOc = objectContext.ToStaticLazy();

                bool useStandaloneService = await UseStandaloneService(lazyOc);
                
                CommandResult<AuthenticationHeaderValue> accessTokenResult =
                    await GetAuthHeader(lazyOc,
                        useStandaloneService);
                if (accessTokenResult.ConvertIfFailure(out CommandResult<EchoResponse> result))
                {
                    return result;
                }

                HttpClient httpClient = await _httpClientCache.TerminologyClient(lazyOc,
                    useStandaloneService);
                
                return await _GetEcho(httpClient, accessTokenResult.Result);

            }
        }

        /// <summary>
        /// The factory runs only on a cache miss, so the client and auth header from the first
        /// caller fill the entry. A failed request is stored as an empty EchoResponse and kept for
        /// the full 12 hours, like a real one.
        /// </summary>
        private async Task<EchoResponse> _GetEcho(HttpClient httpClient, AuthenticationHeaderValue authHeader)
        {
            return await _dralanoCache.GetOrAddAsync(
                "TerminologyService_GetEcho",
                async entry =>
                {
                    CommandResult<EchoResponse> echoResult = await httpClient.GetStringWithRetry<EchoResponse>(
                        useStandaloneService: null,
                        ResourceProvider.EchoResource, authHeader);

                    return echoResult.Result ?? new EchoResponse();
                },
                new MemoryCacheEntryOptions
                {
                    AbsoluteExpirationRelativeToNow = TimeSpan.FromHours(12)
                });
        }

        public async Task<CommandResult<IEnumerable<ImoTermDto>>> GetSessionTerms(Guid sessionToken)
        {
            // A failed GetSession result passes through unchanged; only a successful SessionResult
            // is mapped with MapToTermList.
            return (await GetSession(sessionToken))
                .Convert<IEnumerable<ImoTermDto>>(
                    MapToTermList);
        }

        public IEnumerable<ImoTermDto> MapToTermList(SessionResult sessionResult)
        {
            // A null sessionResult short-circuits the whole chain to null, which becomes an empty
            // sequence. Mapping is deferred, so an exception from MapToTermDto appears only when
            // the caller enumerates the terms.
            return (sessionResult?.Selections
                .SelectMany(selection => selection.CodableConcepts.Select(MapToTermDto)))
                .GetEmptyIfNull();
        }

        public ImoTermDto MapToTermDto(CodeableConcept codeableConcept)
        {
            Throw.IfNull(codeableConcept, nameof(codeableConcept));

            // Sorting by Sequence makes "primary" mean the lowest-sequence coding of each system.
            // OrderBy is stable, so equal sequences keep their original order.
            List<Coding> codings = codeableConcept.Codings
                .OrderBy(x => x.Sequence)
                .ToList();

            Coding primaryIcd10 = null;
            Coding primaryIcd9 = null;
            Coding primarySnomed = null;
            var secondaryDiagnoses = new List<ImoTermDto.ImoDiagnosisDto>();

            // Example in sequence order: ICD10 A, SNOMED S, ICD10 B, SNOMED T, ICD9 C. Here A
            // becomes primary ICD10, S primary SNOMED and C primary ICD9, even though C comes
            // last. B goes to the secondary list, and T is dropped because extra SNOMED codings
            // are never kept.
            codings.ForEach(coding =>
            {
                if (primaryIcd10 == null && coding.CodingSystemName == CodingSystemName.ICD10)
                {
                    primaryIcd10 = coding;
                }
                else if (primaryIcd9 == null && coding.CodingSystemName == CodingSystemName.ICD9)
                {
                    primaryIcd9 = coding;
                }
                else if (primarySnomed == null && coding.CodingSystemName == CodingSystemName.SNOMED)
                {
                    primarySnomed = coding;
                }
                else
                {
                    if (coding.CodingSystemName != CodingSystemName.SNOMED)
                    {
                        // Secondary entries get only the concept's ExternalConceptID as parent
                        // lexical code; description and other codes come from the coding itself.
                        secondaryDiagnoses.Add(MapToDiagnosisDto(coding,
                            parentLexicalCode: codeableConcept.ExternalConceptID));
                    }
                }
            });

            // Priority is ICD10, then ICD9, then SNOMED. The chosen coding takes the concept Text
            // as its description and lexical description. An ICD10 primary also carries the
            // primary ICD9 and SNOMED codes; an ICD9 primary carries only the SNOMED code.
            ImoTermDto.ImoDiagnosisDto primaryDiagnosis;
            if (primaryIcd10 != null)
            {
                primaryDiagnosis = MapToDiagnosisDto(primaryIcd10, codeableConcept.Text,
                    primaryIcd9?.Code, primarySnomed?.Code, codeableConcept.ExternalConceptID, codeableConcept.Text);
            }
            else if (primaryIcd9 != null)
            {
                primaryDiagnosis = MapToDiagnosisDto(primaryIcd9, codeableConcept.Text, null,
                    primarySnomed?.Code, codeableConcept.ExternalConceptID, codeableConcept.Text);
            }
            else if (primarySnomed != null)
            {
                primaryDiagnosis = MapToDiagnosisDto(primarySnomed, codeableConcept.Text, null,
                    null, codeableConcept.ExternalConceptID, codeableConcept.Text);
            }
            else
            {
                // Reached when no coding is ICD10, ICD9 or SNOMED, including an empty Codings
                // list.
                throw new Exception("No primary diagnosis");
            }

            // ExternalConceptID fills both of the first two arguments, and the primary SNOMED code
            // is also passed separately from the one inside primaryDiagnosis.
            return new ImoTermDto(
                codeableConcept.ExternalConceptID,
                codeableConcept.ExternalConceptID,
                primaryDiagnosis,
                primarySnomed?.Code,
                secondaryDiagnoses,
                false, false);
        }

        /// <summary>
        /// Each code slot is filled only when the coding's system matches, unless an override is
        /// given. The ICD10 description falls back to an empty string, not null, for other systems.
        /// </summary>
        public ImoTermDto.ImoDiagnosisDto MapToDiagnosisDto(Coding coding, string descriptionOverride = null,
            string icd9CodeOverride = null, string snomedCodeOverride = null,
            string primaryLexicalCode = null, string primaryLexicalDescription = null,
            string parentLexicalCode = null)
        {
            Throw.IfNull(coding, nameof(coding));

            // One string per HccInfo entry, while the positional term comes from the first entry
            // only. When HccInfo is null, both values are null.
            var communityFactors = coding.HccInfo?.Select(x => x.HCCCommunityFactors.ToString()).ToList();
            var positionalTerm = coding.HccInfo?.FirstOrDefault()?.HCCModelCat.ToString();

            // primaryLexicalCode is passed in two argument positions here.
            return new ImoTermDto.ImoDiagnosisDto(
                coding.CodingSystemName == CodingSystemName.ICD10 ? coding.Code : null,
                descriptionOverride ?? coding.Description,
                icd9CodeOverride ?? (coding.CodingSystemName == CodingSystemName.ICD9 ? coding.Code : null),
                coding.CodingSystemName == CodingSystemName.ICD10 ? coding.Description : "",
                communityFactors,
                positionalTerm,
                null,
                primaryLexicalCode,
                null,
                snomedCodeOverride 
                ?? (coding.CodingSystemName == CodingSystemName.SNOMED ? coding.Code : null), 
                primaryLexicalCode,
                primaryLexicalDescription,
                parentLexicalCode);
        }

        #endregion
        #region private methods

        private async Task<bool> UseStandaloneService(Lazy<ObjectContext> objectContext)
        {
            // Only users on a replication database can use the standalone service, and only when
            // the cached ImoStandaloneEnabled flag also returns true. For everyone else, the flag
            // is never read.
            bool useStandaloneService = _currentUserContext.CurrentUser.IsReplicationDatabase;
            if (useStandaloneService)
            {

                useStandaloneService = await _ilppCache.ImoStandaloneEnabled(objectContext, false);;
            }

            return useStandaloneService;
        }


        private async Task<CommandResult<AuthenticationHeaderValue>> GetAuthHeader(
            Lazy<ObjectContext> objectContext,
            bool useStandaloneService)
        {
            if (useStandaloneService)
            {
                // The cached authorization string must be in header form, such as "Bearer xyz".
                // AuthenticationHeaderValue.Parse throws FormatException rather than returning a
                // failed result.
                return AuthenticationHeaderValue.Parse(await _ilppCache.TerminologyStandaloneAuthorization(objectContext));
            }

            // This path forces the lazy object context to be created, which the standalone path
            // may avoid.
            return await _identityService.GetDralanoIdentityAccessTokenHeader(objectContext.Value);
        }

        private async Task FillInBaseDefaults(SessionRequest sessionRequest, Lazy<Task<Version>> terminologyVersion)
        {
            // Only null fields are filled; an empty string from the caller is kept as is.
            sessionRequest.ClientApp = sessionRequest.ClientApp ?? DefaultAppName;
            sessionRequest.ClientAppVersion = sessionRequest.ClientAppVersion ?? _defaultAppVersion.Value;

            CurrentUser currentUser = _currentUserContext.CurrentUser;
            // Site id falls back first to the user's ClientId and then to DefaultSiteId.
            sessionRequest.SiteExternalId = sessionRequest.SiteExternalId ?? currentUser.ClientId ?? DefaultSiteId;
            sessionRequest.UserExternalId = sessionRequest.UserExternalId ?? currentUser.UserId.ToString();

            // The order matters. The request flag is checked first so the echo call is skipped
            // when it is false. The version check comes before Init, so user settings are loaded
            // only when the service version supports HCC default display. If Init returns false,
            // HccDefaultDisplay is left untouched.
            if (sessionRequest.PRM_UseHccDefaultDisplayUserSetting 
                && await terminologyVersion.Value >= PRM_SessionResponse.Version_1_7
                && _currentUserSettingsRepository.Init(currentUser.UserId))
            {
                sessionRequest.HccDefaultDisplay = GetHccDefaultDisplayFromUserSettings(_currentUserSettingsRepository);
            }
        }

        /// <summary>
        /// Returns CategoryValue when the HCCCategoryValue user setting is true, otherwise null.
        /// The caller assigns the result unconditionally, so null overwrites any HccDefaultDisplay
        /// already set on the request.
        /// </summary>
        private HccDefaultDisplay? GetHccDefaultDisplayFromUserSettings(IPrmCurrentUserSettingsRepository userSettingsRepo)
        {
            bool useHccCategoryValue =  userSettingsRepo.GetOtherSettings<bool>(OtherSettings.HCCCategoryValue);
            if (!useHccCategoryValue)
            {
                return null;
            }
            
            return HccDefaultDisplay.CategoryValue;
        }

        #endregion
    }
}
