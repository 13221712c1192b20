using System.IO;
using AppService.Frameworks.Core.Dependencies;
using cyviRix.Framework.Context;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.Util.DependencyResolver;
using FrameworkBO.Host;
using Neo.Core;
using Xunit;

namespace FrameworkBO.Tests.Host
{
    [Collection("Start")]
    public class ServerStartTests
    {
        [Fact]
        public void StartComposesTheServer()
        {
            var log = new StringWriter();
            using (var server = ServerHost.Start(log))
            {
                Assert.Same(server.DataStore, new ObjectContext().DbDataStore);
                Assert.Same(server.RuntimeContext, ServerRuntimeContext.CurrentRuntimeContext);
                Assert.IsType<StartupTaskFactory>(DependencyService.Get<IStartupTaskFactory>());
                Assert.NotEmpty(AutoMapper.Mapper.Configuration.GetAllTypeMaps());
                Assert.Contains("started", log.ToString());
            }
        }
    }
}
