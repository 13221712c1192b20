using System.IO;
using FrameworkBO.Host;
using Neo.Core;
using Xunit;

namespace FrameworkBO.Tests.Host
{
    public class ServerStartTests
    {
        [Fact]
        public void StartSetsTheDataStoreForNewContexts()
        {
            var log = new StringWriter();
            using (var server = ServerHost.Start(log))
            {
                Assert.Same(server.DataStore, new ObjectContext().DbDataStore);
                Assert.Contains("started", log.ToString());
            }
        }
    }
}
