/*
 * One async call that loads a CustomerLicenseAssetsDto for the client within the given
 * ObjectContext.
 */
using AppService.Core.Models.Licenses;
using FrameworkBO.Server.Interfaces.Licenses;
using Neo.Core;
using System.Threading.Tasks;
using FrameworkBO.Server.Site;

namespace FrameworkBO.Server.Interfaces.Site
{
    public interface ISiteSettingAssetLoader
    {
        Task<CustomerLicenseAssetsDto> LoadAssetsForClientAsync(ObjectContext objectContext);
    }
}
