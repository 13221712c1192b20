using System.IO;
using cyviRix.Framework.Util;
using cyviRix.Prm.BusinessObject;
using FrameworkBO.Host;
using FrameworkBO.Server.Interfaces.Doceree;
using Neo.Core;
using Xunit;

namespace FrameworkBO.Tests.ClientScreens
{
    /// <summary>
    /// Sponsored content on the login screen, resolved from the start's container: the ad code, its
    /// placement (the id of the code's div), display time and rerun interval come from the product parameters; a
    /// database without a registered licence counts as a test licence.
    /// </summary>
    [Collection("Start")]
    public class SponsoredContentTests
    {
        [Fact]
        public void LoginContentCarriesThePlacementOfItsCodeAndItsTimings()
        {
            using (var server = ServerHost.Start(TextWriter.Null))
            using (var scope = new AppServerCompositionRoot())
            {
                scope.Initialize(server.RuntimeContext.DBConnection);
                var context = new ObjectContext();
                const string code = "<div id=\"dc-login-7781\" class=\"ad\"></div><script src=\"https://ads.example/tag.js\"></script>";
                ListProductParameter.SetParameterValue(context, "Doceree.LoginContentRequest.Code", code);
                ListProductParameter.SetParameterValue(context, "Doceree.LoginContentRequest.DisplayDurationSeconds", 12);
                ListProductParameter.SetParameterValue(context, "Doceree.LoginContentRequest.AdBannerRerunSeconds", 300);
                context.SaveChanges();

                var doceree = scope.GetService<IDocereeService>();
                var content = doceree.GetDocereeLoginContent().Result;
                Assert.Equal(code, content.Code);
                Assert.Equal("dc-login-7781", content.PlacementId);
                Assert.Equal(12, content.DurationTimeout);
                Assert.Equal(300, content.AdBannerRerunSeconds);
                Assert.True(doceree.GetRegistrationCustomerLicenseIsTest());
            }
        }
    }
}
