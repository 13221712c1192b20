using System;
using System.Linq;
using System.Threading;
using ApplicationServer.Interfaces;
using cyviRix.Framework.Context;
using cyviRix.Framework.CustomAttributes;
using cyviRix.Framework.Interfaces;
using cyviRix.Framework.Util;
using cyviRix.JobEngine.Jobs;
using cyviRix.Prm.BusinessObject;
using Framework.Activation;
using Neo.Core;

namespace cyviRix.FrameworkBO.Joblist.Helpers
{
    /// <summary>
    /// The job engine's side of the server: the database's registration data for the jobs, whether this server is the
    /// database's job engine, and (as a persistent service task) running the due job schedules while it is: each
    /// schedule's ActionAQN names a <see cref="JobBase"/> class, which is started with a new JobHistory row, the
    /// database and the schedule's MethodParams.
    /// </summary>
    [DependencyInjectionPersistentServiceTask]
    public class JobScheduler : IServiceTask
    {
        /// <summary>Whether this server runs the database's jobs.</summary>
        public enum JobEngineState
        {
            /// <summary>The database names no job engine.</summary>
            NotInstalled,
            /// <summary>Another application server is the database's job engine.</summary>
            OtherServer,
            /// <summary>This application server is the database's job engine.</summary>
            Active
        }

        /// <summary>JobHistory.Status of a run (a job marks its own failed run 1, as AutomatedValidationJob does).</summary>
        public enum JobStatus
        {
            Completed = 0,
            Failed = 1,
            Running = 2
        }

        /// <summary>How long the task waits between two looks at the schedules.</summary>
        public static TimeSpan PollInterval = TimeSpan.FromMinutes(1);

        private const string JobEngineType = "JobEngine";
        private const string CustomerNameParameter = "RegistrationCustomerName";
        private const string CustomerNumberParameter = "RegistrationCustomerNumber";
        private const string CustomerUidParameter = "RegistrationCustomerUid";
        private const string CustomerLicenseParameter = "RegistrationCustomerLicense";
        private const string RegistrationUrlParameter = "RegistrationURL";
        private const string IsCacheServerSetting = "Replication.IsCacheServer";

        private volatile bool cancel;
        private readonly ManualResetEvent wake = new ManualResetEvent(false);
        private string status = "";

        /// <summary>
        /// The database's registration data, from its product parameters: customer name, number and uid, the licence
        /// (XML value; its bool value marks a test licence) and the registration server's URL. A database that is a
        /// replication cache server (replication setting Replication.IsCacheServer) is a replication server.
        /// </summary>
        public static RegistrationInfo GetRegistrationInfoForJobs(ObjectContext objectContext)
        {
            var parameters = new ListProductParameterFactory(objectContext);
            ListProductParameter license = parameters.FindFirst("ParameterName = {0}", CustomerLicenseParameter);
            ReplicationSettings cacheServer = new ReplicationSettingsFactory(objectContext).FindFirst("Name = {0}", IsCacheServerSetting);

            return new RegistrationInfo
            {
                CustomerName = parameters.FindFirst("ParameterName = {0}", CustomerNameParameter)?.StringValue ?? "",
                CustomerNumber = parameters.FindFirst("ParameterName = {0}", CustomerNumberParameter)?.StringValue ?? "",
                CustomerUid = parameters.FindFirst("ParameterName = {0}", CustomerUidParameter)?.GuidValue ?? Guid.Empty,
                CustomerLicense = license?.XMLValue ?? "",
                TestLicense = license?.BoolValueNull ?? false,
                URL = parameters.FindFirst("ParameterName = {0}", RegistrationUrlParameter)?.StringValue ?? "",
                ReplicationMode = cacheServer != null && !cacheServer.IsDBNullValue("BoolValue") && cacheServer.BoolValue ? ReplicationMode.ReplicationServer : ReplicationMode.None
            };
        }

        /// <summary>
        /// Whether this server (the current runtime context's host and port) is one of the database's app servers of
        /// type 'JobEngine'.
        /// </summary>
        public static JobEngineState JobEngineCheck(IDBContext dbContext)
        {
            using (ObjectContext objectContext = dbContext.GetObjectContext("JobScheduler.JobEngineCheck"))
            {
                var jobEngines = new ListAppServerFactory(objectContext).Find("Type = {0}", JobEngineType);
                if (jobEngines.Count == 0)
                {
                    return JobEngineState.NotInstalled;
                }
                ServerRuntimeContext runtime = ServerRuntimeContext.CurrentRuntimeContext;
                bool thisServer = runtime != null && jobEngines.Any(j => string.Equals(j.AppServerName, runtime.Server, StringComparison.OrdinalIgnoreCase) && j.Port == runtime.Port);
                return thisServer ? JobEngineState.Active : JobEngineState.OtherServer;
            }
        }

        /// <summary>
        /// Runs each active schedule that is due (RunImmediately, or NextRunDate reached) once, and sets its next run:
        /// the repeat interval from now, or none. Returns how many ran.
        /// </summary>
        public static int RunDueJobs(IDBContext dbContext)
        {
            int ran = 0;
            using (ObjectContext objectContext = dbContext.GetObjectContext("JobScheduler.RunDueJobs", true))
            {
                DateTime now = DateTime.Now;
                var due = new JobScheduleFactory(objectContext).Find("Inactive = {0}", false)
                    .Where(s => !string.IsNullOrEmpty(s.ActionAQN) && (s.RunImmediately || s.NextRunDate <= now))
                    .ToList();
                foreach (JobSchedule schedule in due)
                {
                    RunJob(objectContext, schedule, dbContext);
                    schedule.RunImmediately = false;
                    if (schedule.NextRunDate == null || schedule.NextRunDate <= now)
                    {
                        schedule.NextRunDate = schedule.RepeatInterval > 0 ? now.AddMinutes(schedule.RepeatInterval.Value) : (DateTime?)null;
                    }
                    objectContext.SaveChanges();
                    ran++;
                }
            }
            return ran;
        }

        /// <summary>Starts the schedule's job with its new history row, which is saved first and records how the run ended.</summary>
        private static void RunJob(ObjectContext objectContext, JobSchedule schedule, IDBContext dbContext)
        {
            JobHistory history = new JobHistoryFactory(objectContext).CreateObject();
            history.JobScheduleUid = schedule.JobScheduleUid;
            history.DateStarted = DateTime.Now;
            history.LastModifiedDate = history.DateStarted;
            history.Status = (int)JobStatus.Running;
            objectContext.SaveChanges();
            try
            {
                JobBase job = (JobBase)Activator.CreateInstance(TypeResolver.GetTypeWithPartialName(schedule.ActionAQN, true));
                job.StartJob(history, dbContext, schedule.MethodParams);
                if (history.Status != (int)JobStatus.Failed)
                    history.Status = (int)JobStatus.Completed;
            }
            catch (Exception ex)
            {
                Logging.LogException("Job " + schedule.Name + " (" + schedule.ActionAQN + ") failed", ex);
                history.Status = (int)JobStatus.Failed;
                history.JobInfo = string.IsNullOrEmpty(history.JobInfo) ? ex.Message : history.JobInfo + "\n" + ex.Message;
                schedule.LastErrorDateNull = DateTime.Now;
            }
            history.DateEnded = DateTime.Now;
            history.LastModifiedDate = history.DateEnded;
        }

        #region IServiceTask Members

        /// <summary>Setting true ends the loop at once; a cancelled task is not resumed.</summary>
        public bool Cancel
        {
            get => cancel;
            set
            {
                if (value)
                {
                    cancel = true;
                    wake.Set();
                }
            }
        }

        public string StatusMessage => status;

        public int StatusPercentComplete => 0;

        /// <summary>
        /// Until cancelled, looks at the database (the first context) every <see cref="PollInterval"/> and, while this
        /// server is its job engine, runs the due schedules.
        /// </summary>
        public object Start(object[] parameters, IContext[] contexts)
        {
            IDBContext dbContext = contexts?.FirstOrDefault() as IDBContext;
            while (!cancel && dbContext != null)
            {
                try
                {
                    JobEngineState state = JobEngineCheck(dbContext);
                    status = state == JobEngineState.Active ? "Ran " + RunDueJobs(dbContext) + " due job(s)" : "Job engine: " + state;
                }
                catch (Exception ex)
                {
                    status = "Failed: " + ex.Message;
                    Logging.LogException("JobScheduler", ex);
                }
                wake.WaitOne(PollInterval);
            }
            return null;
        }

        #endregion
    }
}
