using System.IO;
using cyviRix.Framework.Util;
using cyviRix.FrameworkBO.Services.Cdsm.Persivia;
using cyviRix.Prm.BusinessObject;
using FrameworkBO.Host;
using Neo.Core;
using Xunit;

namespace FrameworkBO.Tests.Part7
{
    /// <summary>
    /// The AUC check of an imaging order (IAucCdsmService.OpenUiAsync, the CDSM server's ordering session) is behind the
    /// Persivia licence of the ordering provider, which the client asks the partner's configuration first
    /// (IsProviderLicensed: the providers licensed in the Persivia AUC CDSM partner row): a provider the partner does not
    /// license is refused, so no session is opened here.
    /// </summary>
    [Collection("Start")]
    public class AucImagingCheckJobTests
    {
        [Fact]
        public void AProviderThePartnerDoesNotLicenseIsRefusedTheAucCheck()
        {
            using (var host = ServerHost.Start(TextWriter.Null))
            using (var scope = new AppServerCompositionRoot())
            {
                scope.Initialize(host.RuntimeContext.DBConnection);
                var oc = new ObjectContext();
                ListIntegrationPartner partner = new ListIntegrationPartnerFactory(oc).CreateObject(SystemGuid.ListIntegrationPartnerPersiviaAucCdsmUid);
                partner.TestMode = true;
                partner.AdditionalOutboundXML = "<options userName=\"clinic\" password=\"s3cret\" />";
                Provider provider = new ProviderFactory(oc).CreateObject();
                provider.PersonUid = new PersonFactory(oc).CreateObject().PersonUid;
                oc.SaveChanges();

                var configuration = scope.GetService<IPersiviaCdsmConfiguration>();
                Assert.False(configuration.IsProviderLicensed(new ObjectContext(), provider.ProviderUid));
            }
        }
    }
}
