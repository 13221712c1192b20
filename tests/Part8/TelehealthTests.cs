using System.IO;
using cyviRix.Framework.Util;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.Prm.BusinessObject;
using FrameworkBO.Host;
using Neo.Core;
using Xunit;

namespace FrameworkBO.Tests.Part8
{
    /// <summary>
    /// Telehealth (the practice's registration, encounters, their messages and payment links, and the invitations to a
    /// call, Part 6's InviteToCallService) is behind the telehealth licence, asset 550027 of the customer licence: the
    /// client asks the server's telehealth configuration for it before any telehealth work, and nothing in the server runs
    /// that work without it. No licence is made here: the practice's registered customer licence holds no asset, so the
    /// check refuses, also for a provider already marked as holding a telehealth seat.
    /// </summary>
    [Collection("Start")]
    public class TelehealthTests
    {
        [Fact]
        public void TelehealthIsRefusedWithoutTheLicenceEvenForAProviderHoldingASeat()
        {
            using (var server = ServerHost.Start(TextWriter.Null))
            using (var scope = new AppServerCompositionRoot())
            {
                scope.Initialize(server.RuntimeContext.DBConnection);
                var context = new ObjectContext();
                var licence = new ListProductParameterFactory(context).CreateObject();
                licence.ParameterName = "RegistrationCustomerLicense";
                licence.XMLValue = "<License/>";
                var provider = new ProviderFactory(context).CreateObject();
                provider.IsLicensedForTelehealth = true;
                context.SaveChanges();

                var telehealth = scope.GetService<IDralerexTelehealthConfigService>();
                Assert.False(telehealth.IsTelehealthLicensed(new ObjectContext()));
                Assert.Equal(0, telehealth.GetTelehealthLicenseCount(new ObjectContext()));
                Assert.False(telehealth.IsLicenseAvailable(new ObjectContext(), provider.ProviderUid));
            }
        }
    }
}
