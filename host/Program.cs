using System;
using System.Collections.Generic;
using System.Configuration;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using AppService.Frameworks.Core.Dependencies;
using ApplicationServer.Interfaces;
using cyviRix.Framework.Context;
using cyviRix.Framework.CustomAttributes;
using cyviRix.Framework.Interfaces;
using cyviRix.Framework.Replication;
using cyviRix.Framework.Service;
using cyviRix.Framework.Util;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.Joblist.Helpers;
using cyviRix.FrameworkBO.Util;
using cyviRix.FrameworkBO.Util.DependencyResolver;
using FrameworkBO.EventDrivenData.Interfaces;
using FrameworkBO.Server;
using FrameworkBO.Server.EventDrivenData.TableDependency;
using FrameworkBO.WebServices;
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
        public EventDrivenDataListener EventDrivenData { get; private set; }

        private readonly ServiceTaskManager taskManager = new ServiceTaskManager();
        private readonly List<Guid> serviceTasks = new List<Guid>();
        private readonly List<IStartupTask> startupTasks = new List<IStartupTask>();

        public static ServerHost Start(TextWriter log)
        {
            var server = new ServerHost { DataStore = new InMemoryDataStore() };
            ObjectContext.DefaultDataStore = server.DataStore;
            log.WriteLine("Data store: in-memory stand-in for SQL Server.");

            server.RuntimeContext = new ServerRuntimeContext("127.0.0.1", 8000) { ServiceName = "FrameworkBO", DBConnection = new DBContext("127.0.0.1", "cyviRix") };
            ServerRuntimeContext.CurrentRuntimeContext = server.RuntimeContext;
            // The mobile Web API settings the application server is configured with (the host's appSettings
            // "MobileApiSettings.<name>" and "MobileAPIKey"; none set: no mobile API).
            server.RuntimeContext.MobileAPISettings = MobileApiSettingsFromConfig();
            server.RuntimeContext.MobileAPIKey = ConfigurationManager.AppSettings["MobileAPIKey"];
            log.WriteLine("Runtime context: " + server.RuntimeContext.GetURI);

            DefaultServerSetup.Initialize(server.RuntimeContext);
            log.WriteLine("Server setup: SQL library, entity maps, AutoMapper profiles.");

            // The product's registries in the server's order; they keep the two task factories out of their scan, the
            // start registers them.
            server.Container = new Container(c =>
            {
                c.AddRegistry<cyviRix.FrameworkBO.FrameworkBORegistry>();
                c.AddRegistry<global::FrameworkBO.FrameworkBORegistry>();
                c.AddRegistry<FrameworkBOServerRegistry>();
                c.For<IStartupTaskFactory>().Use<StartupTaskFactory>();
                c.For<IPersistentServiceTaskFactory>().Use<PersistentServiceTaskFactory>();
                // What the app server hands its services: its database context (over the database a composition root's
                // scope binds), the user context of the current call and the mapper DefaultServerSetup configured.
                c.For<IAppServerDbContext>().Use<AppServerContextProvider>();
                c.For<AppService.Core.Services.Users.ICurrentUserContext>().Use<FrameworkBO.Server.Users.AppServerCurrentUserContext>();
                c.For<AutoMapper.IMapper>().Use(AutoMapper.Mapper.Instance);
            });
            AppServerCompositionRoot.ServerContainer = server.Container;
            DependencyService.Container = server.Container;
            DependencyInjectionCreator.Container = server.Container;
            log.WriteLine("Container: StructureMap with the registries cyviRix.FrameworkBO, FrameworkBO and FrameworkBO.Server.");

            server.StartTasks(log);
            log.WriteLine("FrameworkBO server started.");
            return server;
        }

        private static MobileApiSettings MobileApiSettingsFromConfig()
        {
            MobileApiSettings settings = null;
            foreach (var property in typeof(MobileApiSettings).GetProperties())
            {
                string value = ConfigurationManager.AppSettings["MobileApiSettings." + property.Name];
                if (value != null)
                {
                    settings = settings ?? new MobileApiSettings();
                    property.SetValue(settings, Convert.ChangeType(value, property.PropertyType, CultureInfo.InvariantCulture));
                }
            }
            return settings;
        }

        /// <summary>
        /// Sets going what the server runs by itself: each class marked [DependencyInjectionPersistentServiceTask]
        /// (RegistrationStartupTask first), created by the container and run by the task manager with the server's
        /// database as its context, then each startup task (IStartupTask).
        /// </summary>
        private void StartTasks(TextWriter log)
        {
            Type[] types = typeof(RegistrationStartupTask).Assembly.GetTypes().Where(t => t.IsClass && !t.IsAbstract).ToArray();

            var persistentTaskFactory = Container.GetInstance<IPersistentServiceTaskFactory>();
            foreach (Type type in types.Where(t => t.IsDefined(typeof(DependencyInjectionPersistentServiceTaskAttribute), false)).OrderBy(t => t != typeof(RegistrationStartupTask)))
            {
                IServiceTask task = persistentTaskFactory.CreatePersistentServiceTask(type);
                serviceTasks.Add(taskManager.StartServerAsyncTask(task, null, false, new cyviRix.Framework.Interfaces.IContext[] { RuntimeContext.DBConnection }, Environment.MachineName));
                log.WriteLine("Service task started: " + type.FullName);
            }

            var startupTaskFactory = Container.GetInstance<IStartupTaskFactory>();
            foreach (Type type in types.Where(t => typeof(IStartupTask).IsAssignableFrom(t)))
            {
                IStartupTask task = startupTaskFactory.CreateStartupTask(type);
                try
                {
                    task.Startup(Logging.MyAppLogger);
                    startupTasks.Add(task);
                    log.WriteLine("Startup task started: " + type.FullName);
                }
                catch (Exception ex)
                {
                    log.WriteLine("Startup task " + type.FullName + " failed: " + ex.Message);
                }
            }

            // Replication runs where the database is a replication server or the server has replication clients.
            ReplicationMode replicationMode;
            using (ObjectContext context = RuntimeContext.DBConnection.GetObjectContext("ServerHost.StartTasks"))
            {
                replicationMode = JobScheduler.GetRegistrationInfoForJobs(context).ReplicationMode;
            }
            if (replicationMode == ReplicationMode.ReplicationServer || RuntimeContext.ReplicationClients.Count > 0)
            {
                log.WriteLine("Replication schedulers started: " + ReplicationScheduler.StartSchedulers(RuntimeContext, taskManager));
            }
            else
            {
                log.WriteLine("Replication: neither replication server nor client; scheduler not started.");
            }

            EventDrivenData = EventDrivenDataListener.Start(RuntimeContext.DBConnection, Container.GetInstance<IEDDClientProfileService>());
            log.WriteLine("Event-driven data listener started.");
        }

        public void Dispose()
        {
            foreach (IStartupTask task in startupTasks)
            {
                task.Stop();
            }
            foreach (Guid id in serviceTasks)
            {
                try
                {
                    taskManager.Cancel(id);
                }
                catch (NullReferenceException)
                {
                    // RegistrationStartupTask's Cancel throws before its Start has made its wait event; the cancel
                    // flag is set all the same, so its loop never begins.
                }
            }
            Task.WaitAll(serviceTasks.Select(id => ServiceTaskManager.GetAsyncTask(id).Task).ToArray(), TimeSpan.FromSeconds(30));
            serviceTasks.ForEach(taskManager.Dispose);
            EventDrivenData?.Dispose();
            Container.Dispose();
            AutoMapper.Mapper.Reset(); // the static mapper is set up once per start
            ServerRuntimeContext.CurrentRuntimeContext = null;
        }
    }
}
