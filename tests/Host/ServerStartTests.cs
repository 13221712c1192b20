/*
 * Starts the server host and checks what the start sets up. It checks the shared data store and
 * runtime context, dependency registrations, AutoMapper maps, the replication message, the
 * registration service and settings, the registration startup task's lifetime, and the job
 * scheduler. Every test opens the host in a using block, so the host is disposed at the end of
 * each test. The registration task test relies on that disposal to finish its task.
 */
using System;
using System.IO;
using System.Linq;
using AppService.Frameworks.Core.Dependencies;
using cyviRix.Framework.Context;
using cyviRix.Framework.Service;
using cyviRix.Framework.Util;
using cyviRix.FrameworkBO.AutomatedValidation.Job;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.Joblist.Helpers;
using cyviRix.FrameworkBO.Util.DependencyResolver;
using cyviRix.Prm.BusinessObject;
using FrameworkBO.Host;
using FrameworkBO.WebServices;
using Neo.Core;
using Xunit;

// One test class at a time: Mono on this machine's arm64 has crashed the test host natively while two test classes loaded
// types at once (a segmentation fault in its class loader), so the classes outside the "Start" collection no longer run
// beside it.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace FrameworkBO.Tests.Host
{
    /// <summary>
    /// Being in the "Start" collection means xUnit runs this class one test at a time with the
    /// other classes in that collection.
    /// </summary>
    [Collection("Start")]
    public class ServerStartTests
    {
        [Fact]
        public void StartComposesTheServer()
        {
            // A StringWriter captures the host's log so the start messages can be asserted.
            var log = new StringWriter();
            using (var server = ServerHost.Start(log))
            {
                // Every new ObjectContext must use the data store that the host created.
                Assert.Same(server.DataStore, new ObjectContext().DbDataStore);
                Assert.Same(server.RuntimeContext, ServerRuntimeContext.CurrentRuntimeContext);
                Assert.IsType<StartupTaskFactory>(DependencyService.Get<IStartupTaskFactory>());
                // AutoMapper must have type maps configured once the host has started.
                Assert.NotEmpty(AutoMapper.Mapper.Configuration.GetAllTypeMaps());
                Assert.Contains("started", log.ToString());
                // The database is neither a replication server nor has clients: no scheduler; the data-event listener runs.
                Assert.Contains("Replication: neither replication server nor client; scheduler not started.", log.ToString());
                // The data-event listener exposes a Visits member, which must be set.
                Assert.NotNull(server.EventDrivenData.Visits);
            }
        }

        [Fact]
        public void EachRegistryNamesTheClassOfAnInterfaceItRegisters()
        {
            // Each registry must bind these interfaces to the exact classes named, including the
            // two same-named activation services in different namespaces.
            using (var server = ServerHost.Start(new StringWriter()))
            using (var scope = new AppServerCompositionRoot())
            {
                scope.Initialize(server.RuntimeContext.DBConnection);
                Assert.IsType<RegistrationSvc>(scope.GetService<IRegistrationSvc>());
                Assert.IsType<cyviRix.FrameworkBO.Services.Email.Providers.SendGrid.SendGridEmailActivationService>(
                    scope.GetService<cyviRix.FrameworkBO.Services.Email.Interfaces.IIEmailProviderActivationService>());
                Assert.IsType<FrameworkBO.Server.Email.Providers.SendGrid.SendGridEmailActivationService>(
                    scope.GetService<FrameworkBO.Server.Email.Interfaces.IIEmailProviderActivationService>());
                // The DB context handed out by the scope is the server's own connection, not a
                // copy.
                Assert.Same(server.RuntimeContext.DBConnection, scope.GetService<IAppServerDbContext>().DBContext);
            }
        }

        [Fact]
        public void RegistrationSettingsGiveThePracticeStateAndWhetherThisServerIsTheJobEngine()
        {
            using (var server = ServerHost.Start(new StringWriter()))
            using (var oc = new ObjectContext())
            {
                var registration = server.Container.GetInstance<IRegistrationSvc>();
                // Two requests give the same instance, so the registration service is held as a
                // single instance in the container.
                Assert.Same(registration, server.Container.GetInstance<IRegistrationSvc>());
                new PracticeSettingsFactory(oc).CreateObject().MainAddress.State = "OH";
                ListAppServer jobEngine = new ListAppServerFactory(oc).CreateObject();
                jobEngine.Type = "JobEngine";
                jobEngine.AppServerName = "another-server";
                // The job engine row uses this server's port but another server's name, so it does
                // not match this server.
                jobEngine.Port = server.RuntimeContext.Port;
                oc.SaveChanges();

                var settings = registration.GetRegistrationSettings(server.RuntimeContext.DBConnection);
                Assert.Equal("OH", settings.PracticeState);
                // The job engine row names another server, so this server is not the job engine.
                Assert.False(settings.IsJobEngineRunning);

                // Once the row's name is set to this server's name, the same lookup reports that
                // this server runs the job engine.
                jobEngine.AppServerName = server.RuntimeContext.Server;
                oc.SaveChanges();
                Assert.True(registration.GetRegistrationSettings(server.RuntimeContext.DBConnection).IsJobEngineRunning);
            }
        }

        [Fact]
        public void TheRegistrationTaskRunsFromTheStartUntilTheServerStops()
        {
            var log = new StringWriter();
            AsyncTask task;
            using (ServerHost.Start(log))
            {
                // Exactly one registration startup task is registered while the host runs, and it
                // has not completed yet.
                task = ServiceTaskManager.GetAsyncTask(typeof(RegistrationStartupTask)).Single();
                Assert.False(task.IsCompleted);
                Assert.Contains(typeof(RegistrationStartupTask).FullName, log.ToString());
            }
            // Disposing the host ends the task without an exception and removes it from the task
            // manager.
            Assert.True(task.IsCompleted);
            Assert.Null(task.ThrownException);
            Assert.Empty(ServiceTaskManager.GetAsyncTask(typeof(RegistrationStartupTask)));
        }

        [Fact]
        public void ADueScheduleRunsItsJobOnceAndLeavesItsHistory()
        {
            using (var server = ServerHost.Start(new StringWriter()))
            using (var oc = new ObjectContext())
            {
                JobSchedule schedule = new JobScheduleFactory(oc).CreateObject();
                schedule.Name = "Claim scrubbing";
                // The action is found by its type's full name in the FrameworkBO assembly.
                schedule.ActionAQN = typeof(AutomatedValidationJob).FullName + ", FrameworkBO";
                schedule.MethodParams = "";
                // The next run is one minute in the past, so the schedule is due at once.
                schedule.NextRunDate = DateTime.Now.AddMinutes(-1);
                // 24 * 60 = 1440. The check below expects the next run more than 23 hours ahead,
                // so the interval counts minutes.
                schedule.RepeatInterval = 24 * 60;
                oc.SaveChanges();

                // RunDueJobs returns how many jobs it ran. The first call runs the due schedule.
                Assert.Equal(1, JobScheduler.RunDueJobs(server.RuntimeContext.DBConnection));
                // The second call runs nothing, because the first run moved the schedule's next
                // run date forward.
                Assert.Equal(0, JobScheduler.RunDueJobs(server.RuntimeContext.DBConnection));

                using (var later = new ObjectContext())
                {
                    JobHistory history = new JobHistoryFactory(later).Find("JobScheduleUid = {0}", schedule.JobScheduleUid).Single();
                    Assert.Equal((int)JobScheduler.JobStatus.Completed, history.Status);
                    Assert.NotNull(history.DateEnded);
                    Assert.Contains("Running with parameters", history.JobInfo);
                    // The next run date lies about a day ahead, which matches the repeat interval.
                    Assert.True(new JobScheduleFactory(later).FindObject(schedule.JobScheduleUid).NextRunDate > DateTime.Now.AddHours(23));
                }
            }
        }
    }
}
