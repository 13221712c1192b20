/*
 * Gathers all the settings the client needs into one SiteSettingsDto. GetSiteSettingsAsync opens a
 * single object context and shares it with the product parameter repository and with the practice
 * settings, external material, asset loader and report services. Along the way it reads feature
 * flags, portal URLs and the account license. When the caller sends no arguments,
 * CreateArgsIfNotSpecified builds them from the server build number and the current user.
 */
using AppService.Core.Models.Common;
using AppService.Core.Models.ExternalMaterial;
using AppService.Core.Models.Practice;
using AppService.Core.Models.Site;
using AppService.Core.Services.Users;
using FrameworkBO.Server.Interfaces.ExternalMaterial;
using FrameworkBO.Server.Interfaces.Practice;
using FrameworkBO.Server.Interfaces.Reports;
using FrameworkBO.Server.Interfaces.Site;
using FrameworkBO.Server.Interfaces.Util;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.Repositories.Interfaces;
using cyviRix.FrameworkBO.Repositories.ProductParameters;
using cyviRix.FrameworkBO.Services.License.Interfaces;
using cyviRix.FrameworkBO.Services.License.Models;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using System.Threading.Tasks;
using static FrameworkBO.Server.Interfaces.ExternalMaterial.ExternalMaterialServiceArguments;

namespace FrameworkBO.Server.Site
{
    public class SiteSettingsService : ISiteSettingsService
    {
        private readonly IPracticeSettingsService _practiceSettingsService;
        private readonly IProductParameterRepository _productParameterRepository;
        private readonly IExternalMaterialService _externalMaterialService;
        private readonly IAppServerDbContext _dbContextProvider;
        private readonly IAssemblyVersion _assemblyVersion;
        private readonly ICurrentUserContext _currentUserContext;
        private readonly ISiteSettingAssetLoader _siteSettingAssetLoader;
        private readonly IRegistrationCustomerLicenseService _registrationCustomerLicenseService;
        private readonly IReportService _reportService;

        public SiteSettingsService(
            IAppServerDbContext dbContextProvider,
            IPracticeSettingsService practiceSettingsService, 
            IProductParameterRepository productParameterRepository,
            IExternalMaterialService externalMaterialService,
            IAssemblyVersion assemblyVersion,
            ICurrentUserContext currentUserContext,
            ISiteSettingAssetLoader siteSettingAssetLoader,
            IRegistrationCustomerLicenseService registrationCustomerLicenseService,
            IReportService reportService)
        {
            _dbContextProvider = dbContextProvider;
            _practiceSettingsService = practiceSettingsService;
            _productParameterRepository = productParameterRepository;
            _externalMaterialService = externalMaterialService;
            _assemblyVersion = assemblyVersion;
            _currentUserContext = currentUserContext;
            _siteSettingAssetLoader = siteSettingAssetLoader;
            _registrationCustomerLicenseService = registrationCustomerLicenseService;
            _reportService = reportService;
        }

        /// <summary>
        /// args may be null; it is replaced before the external material lookup, and the practice,
        /// flag and asset reads do not use it.
        /// </summary>
        public async Task<SiteSettingsDto> GetSiteSettingsAsync(GetSettingArgs args)
        {
            // Every read below uses this one context, and each await finishes before the next
            // member is assigned. The context is therefore disposed only after the whole DTO has
            // been filled.
            using (ObjectContext objectContext = _dbContextProvider.GetDefaultObjectContext("SiteSettings.GetSiteSettings"))
            {
                // Flags are looked up by the DTO property names, so renaming a property also
                // changes which product parameter is read; a null result makes that flag false
                // below.
                var enableAngularListEditorSetting = await _productParameterRepository.ReadByNameAsync(objectContext, nameof(ClientProductParametersDto.EnableAngularListEditor));
                var enableAngularReportsSetting = await _productParameterRepository.ReadByNameAsync(objectContext, nameof(ClientProductParametersDto.EnableAngularReports));
                var enableBoldReportsDebug = await _productParameterRepository.ReadByNameAsync(objectContext, nameof(ClientProductParametersDto.EnableBoldReportsDebug));

                // The portal URL parameter also works as a switch. Its StringValue is sent only
                // when its BoolValue is true, so a stored URL with the flag off reaches the client
                // as null. The chat URL is sent whenever its parameter is present.
                var valvivexPortalUrl = ProductParameterUtility.Read(objectContext, SystemGuid.ProductParameter_ValvivexPortalUrl);
                var valvivexPortalChatUrl = ProductParameterUtility.Read(objectContext, SystemGuid.ProductParameter_ValvivexPortalChatUrl);

                // IsVar is true when GetVar or GetVarId on this license returns a non-blank
                // string; both null, empty or whitespace gives false.
                var license = _registrationCustomerLicenseService.ReadAccount();

                var settings = new SiteSettingsDto
                {
                    PracticeSettings = await _practiceSettingsService.GetPracticeSettingsAsync(objectContext),
                    ExternalMaterialSettings = await _externalMaterialService.GetExternalMaterialSettingsAsync(objectContext, CreateArgsIfNotSpecified(args)),
                    ClientProductParameters = new ClientProductParametersDto
                    {
                        EnableAngularListEditor = enableAngularListEditorSetting?.BoolValue ?? false,
                        EnableAngularReports = enableAngularReportsSetting?.BoolValue ?? false,
                        EnableBoldReportsDebug = enableBoldReportsDebug?.BoolValue ?? false
                    },
                    CustomerLicenseAssets = await _siteSettingAssetLoader.LoadAssetsForClientAsync(objectContext),
                    ValvivexPortalUrl = valvivexPortalUrl?.BoolValue == true ? valvivexPortalUrl.StringValue : null,
                    ValvivexPortalChatUrl = valvivexPortalChatUrl?.StringValue,
                    IsVar = !string.IsNullOrWhiteSpace(license.GetVar()) || !string.IsNullOrWhiteSpace(license.GetVarId()),
                    ReportConfig = _reportService.GetReportServiceConfiguration(objectContext)
                };
                return settings;
            }
        }

        /// <summary>
        /// Returns the caller's args untouched when present; otherwise it builds defaults, so the
        /// external material lookup always receives an object.
        /// </summary>
        private GetSettingArgs CreateArgsIfNotSpecified(GetSettingArgs args) {
            if(args != null) {
                return args;
            }

            AssemblyVersionDto assemblyVersion = _assemblyVersion.GetServerVersion();

            // Defaults are an empty search version, the server's build number and the current
            // user's id; CurrentUser must be set, or this line throws.
            return new GetSettingArgs
            {
                SearchVersion = "",
                SearchBuildNumber = assemblyVersion.BuildNumber,
                UserId = _currentUserContext.CurrentUser.UserId
            };
        }
    }    
}
