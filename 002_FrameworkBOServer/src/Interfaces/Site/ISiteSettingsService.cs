/*
 * Contract with a single async call that returns a SiteSettingsDto for a GetSettingArgs. The using
 * static import of ExternalMaterialServiceArguments makes that class's nested types nameable
 * without qualification, which lets an argument type appear here unqualified.
 */
using AppService.Core.Models.Common;
using AppService.Core.Models.ExternalMaterial;
using AppService.Core.Models.Site;
using AppService.Core.Services.Users;
using FrameworkBO.Server.Interfaces.ExternalMaterial;
using FrameworkBO.Server.Interfaces.Practice;
using FrameworkBO.Server.Interfaces.Reports;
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
using FrameworkBO.Server.Site;

namespace FrameworkBO.Server.Interfaces.Site
{
    public interface ISiteSettingsService
    {
        Task<SiteSettingsDto> GetSiteSettingsAsync(GetSettingArgs args);
    }
}
