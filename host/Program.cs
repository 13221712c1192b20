using System;
using System.IO;
using System.Threading;
using AppService.Frameworks.Core.Dependencies;
using cyviRix.Framework.Context;
using cyviRix.Framework.Util;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.Util;
using cyviRix.FrameworkBO.Util.DependencyResolver;
using Neo.Core;
using StructureMap;
using Stubs.SqlServer;

namespace FrameworkBO.Host
{
    /// <summary>
    /// The start: composes the server (<see cref="ServerHost.Start"/>) and runs until stopped.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            using (var stopped = new ManualResetEvent(false))
            using (ServerHost.Start(Console.Out))
            {
                Console.CancelKeyPress += (sender, e) => { e.Cancel = true; stopped.Set(); };
                Console.WriteLine("Running; Ctrl+C stops.");
                stopped.WaitOne();
            }
            return 0;
        }
    }

    /// <summary>
    /// The server's composition, in one place that the start, the tests and tries call alike.
    /// </summary>
    public sealed class ServerHost : IDisposable
    {
        public IDataStore DataStore { get; private set; }
        public ServerRuntimeContext RuntimeContext { get; private set; }
        public IContainer Container { get; private set; }

        public static ServerHost Start(TextWriter log)
        {
            var server = new ServerHost { DataStore = new InMemoryDataStore() };
            ObjectContext.DefaultDataStore = server.DataStore;
            log.WriteLine("Data store: in-memory stand-in for SQL Server.");

            server.RuntimeContext = new ServerRuntimeContext("127.0.0.1", 8000) { ServiceName = "FrameworkBO", DBConnection = new DBContext("127.0.0.1", "cyviRix") };
            ServerRuntimeContext.CurrentRuntimeContext = server.RuntimeContext;
            log.WriteLine("Runtime context: " + server.RuntimeContext.GetURI);

            DefaultServerSetup.Initialize(server.RuntimeContext);
            log.WriteLine("Server setup: SQL library, entity maps, AutoMapper profiles.");

            // The registries keep the two task factories out of their scan; the start registers them.
            server.Container = new Container(c =>
            {
                c.For<IStartupTaskFactory>().Use<StartupTaskFactory>();
                c.For<IPersistentServiceTaskFactory>().Use<PersistentServiceTaskFactory>();
            });
            AppServerCompositionRoot.ServerContainer = server.Container;
            DependencyService.Container = server.Container;
            DependencyInjectionCreator.Container = server.Container;
            log.WriteLine("Container: StructureMap.");

            log.WriteLine("FrameworkBO server started.");
            return server;
        }

        public void Dispose()
        {
            Container.Dispose();
            AutoMapper.Mapper.Reset(); // the static mapper is set up once per start
            ServerRuntimeContext.CurrentRuntimeContext = null;
        }
    }
}
