/*
 * Reports what the app service advertises: API versions, minimum client and server versions,
 * product versions and the feature list. Assembly file versions are read by type and cached in
 * IDralanoCache under the assembly's full name, so the file is read once per cache. Database build
 * and version come from IVersionRepository. The client id comes from the current user context and
 * can be checked against a caller-supplied id. The feature list is the fixed global list plus
 * entries added when repository flags are on.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;
using AppService.Caching.InMemory;
using AppService.Core.Models.Versions;
using AppService.Core.Services.Users;
using FrameworkBO.MobileLogging;
using FrameworkBO.Server.Interfaces.Versions;
using FrameworkBO.Util;
using System.Reflection;

namespace FrameworkBO.Server.Versions
{
    /// <summary>
    /// Versionservice for the AppService
    /// </summary>
    public class VersionService : IVersionService
    {
        private readonly ICurrentUserContext _currentUserContext;
        private readonly IVersionRepository _versionRepository;
        private readonly IDralanoCache _cache;
        /// <summary>
        /// The logger is taken from MobileLogger.Current when the service is constructed, not
        /// injected.
        /// </summary>
        private readonly IMobileLog _logger = MobileLogger.Current;

        /// <summary>
        /// Static fields are shared by all instances and returned as-is by the getters below.
        /// </summary>
        private static readonly IEnumerable<string> ApiVersions = new List<string> { "v1" };
        private static readonly Version MinAppVersion = new Version("0.0.1.0");
        private static readonly Version MinPrmAppVersion = new Version("15.0.1505.101");
        /// <summary>
        /// The Prm assembly version is read from whichever assembly defines MobileAccess.
        /// </summary>
        private static readonly Type PrmVersionLookupType = typeof(MobileAccess);

        public VersionService(ICurrentUserContext currentUserContext, IVersionRepository versionRepository, IDralanoCache cache)
        {
            _currentUserContext = currentUserContext;
            _versionRepository = versionRepository;
            _cache = cache;
        }

        public IEnumerable<string> GetApiVersions()
        {
            return ApiVersions;
        }

        public Version GetMinimumClientVersion()
        {
            return MinAppVersion;
        }

        public Version GetMinimumPrmServerVersion()
        {
            return MinPrmAppVersion;
        }

        /// <summary>
        /// Combines the version of the assembly holding serviceLayerType, the Prm assembly version
        /// and the database row into one DTO. For example, PRMVersion 15.0 with PRMSeq 3 gives
        /// PrmDatabaseVersion "15.0 seq #3". ClientId is an empty string, not null, when the user
        /// has no database config.
        /// </summary>
        public ProductVersionsDto GetProductVersions(Type serviceLayerType)
        {
            // App Service 
            string apPassVersion = GetAssemblyVersionFromType(serviceLayerType);

            // Prm
            var prmDllVersion = GetAssemblyVersionFromType(PrmVersionLookupType);
            var dbModel = _versionRepository.GetPrmDatabaseVersion();

            return new ProductVersionsDto
            {
                ClientId = _currentUserContext.CurrentUserDatabaseConfig != null ? _currentUserContext.CurrentUserDatabaseConfig.Id : "",
                AppServiceVersion = apPassVersion,
                PrmDatabaseBuild = dbModel.PRMBuild,
                PrmAssemblyVersion = prmDllVersion,
                PrmDatabaseVersion = $"{dbModel.PRMVersion} seq #{dbModel.PRMSeq}"
            };
        }

        /// <summary>
        /// The comparison ignores case, so "ABC" matches "abc"; a null clientId never matches. On a
        /// mismatch, only ClientId and PrmDatabaseBuild are replaced, and the other version fields
        /// are returned unchanged.
        /// </summary>
        public ProductVersionsDto GetProductVersions(Type serviceLayerType, string clientId)
        {
            var version = GetProductVersions(serviceLayerType);

            if (!version.ClientId.Equals(clientId, StringComparison.InvariantCultureIgnoreCase))
            {
                version.ClientId = null;
                version.PrmDatabaseBuild = "Could not get Prm Database Version";
            }

            return version;
        }

        public Version GetPrmDllVersion()
        {
            string prmDllVersion = GetAssemblyVersionFromType(PrmVersionLookupType);
            // The dotted file version string is parsed, so "15.0.1505.101" becomes major 15, minor
            // 0, build 1505, revision 101. A string the constructor cannot parse makes it throw.
            return new Version(prmDllVersion);
        }

        private string GetAssemblyVersionFromType(Type type)
        {
            Assembly assembly = Assembly.GetAssembly(type);
            // A null from the cache is treated as a miss. When the container builds this service,
            // the cache is the PartitionedDralanoCache wrapper given the current user context.
            string versionInfo = _cache.Get<string>(assembly.FullName);

            if (versionInfo == null)
            {
                // On a miss, the file version resource is read from the assembly file on disk,
                // logged, and stored under the same full-name key. Later calls for any type in
                // that assembly skip the disk read.
                versionInfo = FileVersionInfo.GetVersionInfo(assembly.Location).FileVersion;
                _logger.Info($"Getting Assembly Info for Type '{type}':{Environment.NewLine}Location: '{assembly.Location}'{Environment.NewLine}Version: '{versionInfo}'");
                _cache.Add(assembly.FullName, versionInfo);
            }

            return versionInfo;
        }

        /// <summary>
        /// FEATURES.
        /// </summary>        
        private static readonly IEnumerable<string> GlobalFeatures = new List<string>
        {
            "AllowCustomFreqAndDosageUom",
            "Appointments_DifferentScheduleTypes",
            "Appointments_FinancialCenter",
            "AssociateVisitToAppointment",
            "CalendarOfficeHoursWarning",
            "ChargeCaptureDesktopTile",
            "ChargeCaptureSessions",
            "ConfigurableUserLockoutTimeout",
            "DefaultFinancialCenter",
            "DiagnosisSummary",
            "DosingCalculation",
            "DrugDocumentationV2",
            "DrugHistoryDrugs",
            "EnhancedDrugSearch",
            "EnhancedPharmacySearch",
            "SendEpaRequest",
            "ExternalPatientType",
            "FNC",
            "FND_Demographics",
            "GeneralNotes",
            "GetPatientInsurance",
            "GroupVisitAppointment_PatientName",
            "HandleAppointmentBlockedSlots",
            "HeaderDetails",
            "ImoProblem",
            "InitUser",
            "LockManagement",
            "MedicationTypes",
            "Messages_PharmacyRefill",
            "Messages_PharmacyRefill_ERxMedication",
            "Messages_RxRefill",
            "Messages_RxChange",
            "Messages_RxRefillRequestV2",
            "NddDrugScreening",
            "NewPatientSSN",
            "NotesDashboardTile",
            "PatientAttachments",
            "PatientDiagnosisCodes",
            "PatientDosingDetails",
            "PatientDosingDetails_Comprehensive",
            "PatientPortalMessageRoutingType",
            "PatientMedicationStatus",
            "PersonPhoto",
            "PhoneMessageCreation",
            "ProviderAttachments_DisplaySeparateTab",
            "ProviderAuthorization",
            "ProviderInsuranceExclusionWarning",
            "Settings_KdbConfiguration",
            "Settings_SiteSettings",
            "StartRefillWithoutVisit",
            "SaveSettings",
            "Security_Permissions_ObjectId",
            "SendPriorAuthIsSpecialty",
            "SigMetadata",
            "SigWriter_ChronicMed",
            "Sigwriter_ListSettings",
            "SigwriterResults",
            "Terminology_Sessions",
            "VisitByAppointment",
            "VisitMedicationStatus",
            "Visits",
            "Visits_RX",
            "V18_DrugScreening"
        };

        /// <inheritdoc />
        /// <summary>
        /// Prm Server decides which features are in use dynamically
        /// </summary>
        /// <returns></returns>
        public IEnumerable<string> GetFeatures()
        {
            // When there is no database context, every flag is left as new PrmFeatures() sets it.
            var prmFeatures = _versionRepository.GetPrmFeatures();
            // Copying GlobalFeatures means the additions below never touch the static list shared
            // by all instances.
            var result = new List<string>(GlobalFeatures);
            // Goes here below so it's placed at the end of the global features list
            if (prmFeatures.IsSurescriptsPMBCEnabled && prmFeatures.IsSurescriptsRFSEnabled)
            {
                // Both Surescripts flags must be on; PMBC alone or RFS alone adds nothing.
                result.Add("SurescriptsRFSPMBC");
            }
            if (prmFeatures.IsTerminologyIMOSearchEnabled)
            {
                result.Add("Terminology_IMOSearch");
            }
            // The order is the global list as written, then SurescriptsRFSPMBC, then
            // Terminology_IMOSearch, each added only if its condition held.
            return result;
        }
    }
}
