/*
 * Creates three users in one context: one licensed with a setting that allows CPO, one unlicensed
 * with that same setting, and one licensed with a setting left at its defaults. It then asks the
 * composition root's IProviderService about each by person id. Only the first gives true, and a
 * person id with no user gives a failed result rather than false.
 */
using System;
using System.IO;
using cyviRix.Framework.Util;
using cyviRix.FrameworkBO.Interfaces.Providers;
using cyviRix.Prm.BusinessObject;
using FrameworkBO.Host;
using Neo.Core;
using Xunit;

namespace FrameworkBO.Tests.Licensing
{
    /// <summary>
    /// Whether a provider may bill care-plan oversight: the user must be a licensed CPO/CCM professional and the user's
    /// setting must allow CPO; an unknown user is a failure.
    /// </summary>
    [Collection("Start")]
    public class ProviderCpoLicensingTests
    {
        [Fact]
        public void OnlyALicensedUserWhoseSettingAllowsCpoMayBillIt()
        {
            using (var host = ServerHost.Start(TextWriter.Null))
            using (var scope = new AppServerCompositionRoot())
            {
                // The scope is given the host's database connection before any service is taken
                // from it.
                scope.Initialize(host.RuntimeContext.DBConnection);
                var context = new ObjectContext();
                var allows = new ListUserSettingFactory(context).CreateObject();
                allows.AllowCPO = true;
                // This setting leaves AllowCPO at its default, which the false result shows does
                // not allow CPO.
                var forbids = new ListUserSettingFactory(context).CreateObject();
                Guid licensed = User(context, true, allows), unlicensed = User(context, false, allows), notAllowed = User(context, true, forbids);
                context.SaveChanges();

                var service = scope.GetService<IProviderService>();
                Assert.True(service.GetProviderCCMCPOLicensing(new ObjectContext(), licensed).Result);
                Assert.False(service.GetProviderCCMCPOLicensing(new ObjectContext(), unlicensed).Result);
                Assert.False(service.GetProviderCCMCPOLicensing(new ObjectContext(), notAllowed).Result);
                Assert.True(service.GetProviderCCMCPOLicensing(new ObjectContext(), Guid.NewGuid()).IsFailure);
            }
        }

        static Guid User(ObjectContext context, bool licensed, ListUserSetting setting)
        {
            var user = new UserPRMFactory(context).CreateObject();
            user.PersonUid = Guid.NewGuid();
            user.LicensedCPOCCMProfessional = licensed;
            user.UserSettingUid = setting.ListUserSettingUid;
            // The caller gets the person id, which is the id GetProviderCCMCPOLicensing is asked
            // with.
            return user.PersonUid;
        }
    }
}
