using System.IO;
using cyviRix.Framework.Util;
using FrameworkBO.Host;
using Xunit;

namespace FrameworkBO.Tests.Platform
{
    /// <summary>
    /// The LDM content cache: the start runs LDM as a startup task, which brings the cache of its format (pdf) up to date
    /// under the program's storage folder.
    /// </summary>
    [Collection("Start")]
    public class LdmCacheStartupTests
    {
        [Fact]
        public void TheStartRefreshesTheLdmCacheOfItsFormat()
        {
            string folder = Path.Combine(CommonStorageLib.BaseFolder + "\\LDM_Cache", "pdf");
            if (Directory.Exists(folder))
                Directory.Delete(folder, true);
            var log = new StringWriter();

            using (ServerHost.Start(log))
            {
                Assert.Contains("Startup task started: " + typeof(FrameworkBO.WebServices.LDM).FullName, log.ToString());
                Assert.True(Directory.Exists(folder));
            }
        }
    }
}
