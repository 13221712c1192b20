/*
 * Saves plug-in settings for two clearinghouses, then reads them by clearinghouse uid and name
 * through IPlugInSettingsService resolved from a composition root. The same name gives each
 * clearinghouse its own value, and a name stored for only one clearinghouse gives null for the
 * other.
 */
using System;
using System.IO;
using cyviRix.Framework.Util;
using cyviRix.FrameworkBO.Plugins;
using cyviRix.Prm.BusinessObject;
using FrameworkBO.Host;
using Neo.Core;
using Xunit;

namespace FrameworkBO.Tests.Platform
{
    /// <summary>
    /// A clearinghouse plug-in's setting read by clearinghouse and name through the start's container, as the eMedix
    /// transaction-portal settings read theirs.
    /// </summary>
    [Collection("Start")]
    public class PlugInSettingsTests
    {
        [Fact]
        public void SettingIsReadByItsClearinghouseAndName()
        {
            using (var host = ServerHost.Start(TextWriter.Null))
            using (var scope = new AppServerCompositionRoot())
            {
                scope.Initialize(host.RuntimeContext.DBConnection);
                var context = new ObjectContext();
                Guid clearinghouse = Guid.NewGuid(), other = Guid.NewGuid();
                Setting(context, clearinghouse, "FTPSubmissionMode", "HTTPS");
                // The same name under another clearinghouse, so the lookup has to key on both the
                // clearinghouse and the name.
                Setting(context, other, "FTPSubmissionMode", "FTP");
                Setting(context, clearinghouse, "SubmitterId", "S-77");
                context.SaveChanges();

                var service = scope.GetService<IPlugInSettingsService>();
                var mode = service.GetPlugInSettings(new ObjectContext(), clearinghouse, "FTPSubmissionMode");
                Assert.Equal("FTPSubmissionMode", mode.Name);
                Assert.Equal("HTTPS", mode.Value);
                // The second clearinghouse gets its own FTP value, not the first clearinghouse's
                // HTTPS.
                Assert.Equal("FTP", service.GetPlugInSettings(new ObjectContext(), other, "FTPSubmissionMode").Value);
                // SubmitterId was stored only for the first clearinghouse, so reading it for the
                // other returns null.
                Assert.Null(service.GetPlugInSettings(new ObjectContext(), other, "SubmitterId"));
            }
        }

        /// <summary>
        /// Adds one unsaved setting row to the given context; the caller is responsible for saving
        /// it.
        /// </summary>
        static void Setting(ObjectContext context, Guid clearinghouse, string name, string value)
        {
            var setting = new PlugInSettingsFactory(context).CreateObject();
            setting.ClaimClearingHouseUid = clearinghouse;
            setting.Name = name;
            setting.Value = value;
        }
    }
}
