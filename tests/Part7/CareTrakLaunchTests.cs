using System.IO;
using cyviRix.Framework.Util;
using cyviRix.FrameworkBO.Services.Persivia.Configuration;
using cyviRix.Prm.BusinessObject;
using FrameworkBO.Host;
using Neo.Core;
using Xunit;

namespace FrameworkBO.Tests.Part7
{
    /// <summary>
    /// The CareTrak launch (IPersiviaCareTrakService.OpenUiAsyncCareTrak) is behind the Persivia licence of the visit's
    /// provider, which the client asks the partner's configuration first (IsProviderLicensed: the providers licensed in
    /// the CareTrak partner row): a provider the partner does not license is refused, so nothing is launched here.
    /// </summary>
    [Collection("Start")]
    public class CareTrakLaunchTests
    {
        [Fact]
        public void AProviderThePartnerDoesNotLicenseIsRefusedTheLaunch()
        {
            using (var server = ServerHost.Start(TextWriter.Null))
            using (var scope = new AppServerCompositionRoot())
            {
                scope.Initialize(server.RuntimeContext.DBConnection);
                var oc = new ObjectContext();
                var partner = new ListIntegrationPartnerFactory(oc).CreateObject(SystemGuid.ListIntegrationPartnerPersiviaCareTrakUid);
                partner.AdditionalOutboundXML = "<caretrak ProdBaseUrl=\"http://127.0.0.1:9/\" AuthEndPoint=\"/auth\" iframeEndPoint=\"/ui\" userName=\"clinic\" password=\"s3cret\" />";
                Provider provider = new ProviderFactory(oc).CreateObject();
                provider.PersonUid = new PersonFactory(oc).CreateObject().PersonUid;
                oc.SaveChanges();

                Assert.False(scope.GetService<IPersiviaCareTrakConfiguration>().IsProviderLicensed(new ObjectContext(), provider.ProviderUid));
            }
        }
    }
}
