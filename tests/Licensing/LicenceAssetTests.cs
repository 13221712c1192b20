using System.IO;
using AppService.Core.Models.Licenses;
using cyviRix.Framework.Util;
using cyviRix.Prm.BusinessObject;
using FrameworkBO.Host;
using FrameworkBO.Server.Interfaces.Licenses;
using Neo.Core;
using Xunit;

namespace FrameworkBO.Tests.Licensing
{
    /// <summary>
    /// The licence assets, resolved from the start's container, over the customer licence kept in the product
    /// parameters: an asset without seats, a portal asset past its usage end date and an asset the licence lacks are
    /// not enabled (no licence that enables anything is made here).
    /// </summary>
    [Collection("Start")]
    public class LicenceAssetTests
    {
        [Fact]
        public void AssetsWithoutSeatsPastTheirEndOrMissingAreNotEnabled()
        {
            using (var server = ServerHost.Start(TextWriter.Null))
            using (var scope = new AppServerCompositionRoot())
            {
                scope.Initialize(server.RuntimeContext.DBConnection);
                var context = new ObjectContext();
                var licence = new ListProductParameterFactory(context).CreateObject();
                licence.ParameterName = "RegistrationCustomerLicense";
                licence.XMLValue = "<License><Asset Name=\"TinyMce\" Count=\"0\" Desc=\"Editor\"/>" +
                    "<Asset Name=\"InteliChartPatientPortal\" Count=\"3\" UsageEndDate=\"2020-01-31\" LicenseKey=\"K-1\"/></License>";
                context.SaveChanges();

                var assets = scope.GetService<ICustomerLicenseAssetService>();
                var editor = assets.GetAsset(new ObjectContext(), new CustomerLicenseAssetOptions { AssetName = RegistrationCustomerLicenseNames.TinyMce });
                Assert.Equal("Editor", editor.Description);
                Assert.False(editor.IsEnabled);
                var portal = assets.GetAsset(new ObjectContext(), new CustomerLicenseAssetOptions { AssetName = RegistrationCustomerLicenseNames.InteliChartPatientPortal, IncludeLicenseKey = true });
                Assert.Equal(3, portal.Count);
                Assert.Equal("K-1", portal.LicenseKey);
                Assert.False(portal.IsEnabled);
                var missing = assets.GetAsset(new ObjectContext(), new CustomerLicenseAssetOptions { AssetName = "EPA" });
                Assert.Equal(0, missing.Count);
                Assert.False(missing.IsEnabled);
            }
        }
    }
}
