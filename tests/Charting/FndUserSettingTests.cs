using System;
using System.IO;
using cyviRix.FrameworkBO.FND;
using cyviRix.Prm.BusinessObject;
using FrameworkBO.Host;
using Neo.Core;
using Xunit;

namespace FrameworkBO.Tests.Charting
{
    /// <summary>
    /// Charting user settings: an attribute of an element of the user's settings XML is saved and read back;
    /// a missing element reads as empty and an unknown user fails.
    /// </summary>
    [Collection("Start")]
    public class FndUserSettingTests
    {
        [Fact]
        public void SettingIsSavedIntoTheUsersSettingsXmlAndReadBack()
        {
            using (ServerHost.Start(TextWriter.Null))
            {
                var context = new ObjectContext();
                var user = new UserPRMFactory(context).CreateObject();
                user.PersonUid = Guid.NewGuid();
                user.Settings = "<Settings><FND Layout='wide' /></Settings>";
                context.SaveChanges();

                var service = new FndUserSettingService();
                Assert.True(service.SetUserSetting(new ObjectContext(), user.PersonUid, "//Settings/FND", "Layout", "compact").Result);

                Assert.Equal("compact", service.GetUserSetting(new ObjectContext(), user.PersonUid, "//Settings/FND", "Layout").Result);
                Assert.Equal("", service.GetUserSetting(new ObjectContext(), user.PersonUid, "//Settings/Rx", "Layout").Result);
                Assert.True(service.GetUserSetting(new ObjectContext(), Guid.NewGuid(), "//Settings/FND", "Layout").IsFailure);
            }
        }
    }
}
