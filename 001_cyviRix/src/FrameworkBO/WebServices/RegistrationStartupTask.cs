/*
 * A persistent service task that reruns registration on the thread that calls Start. With
 * contexts, it loops: it waits 10 seconds at first and then one hour between runs, or 24 hours
 * when the service reports a replication server. Each run calls IRegistrationSvc.CallRegistration
 * and records a status text. Setting Cancel signals the wait event so the loop wakes and ends
 * early. With null contexts, it runs the PRM updates once and returns. An exception in a run is
 * logged and rethrown, which ends Start.
 */
using ApplicationServer.Interfaces;
using cyviRix.Framework.Context;
using cyviRix.Framework.CustomAttributes;
using cyviRix.Framework.Interfaces;
using cyviRix.Framework.Util;
using cyviRix.FrameworkBO;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.Util;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using System;
using System.Threading;
using ErrorReport = cyviRix.FrameworkBO.Util.ErrorReport;

namespace FrameworkBO.WebServices
{
    [DependencyInjectionPersistentServiceTask]
    public class RegistrationStartupTask : IServiceTask
    {
        /// <summary>
        /// Only the Cancel setter changes this flag, and only to true, so a cancelled instance
        /// never loops again even if Start is called once more.
        /// </summary>
        private bool cancel;
        /// <summary>
        /// Created in Start's looping path; the Cancel setter signals it, so it must exist before
        /// Cancel is set to true.
        /// </summary>
        private ManualResetEvent manualResetEvent;
        private string status = "";
        private readonly IRegistrationSvc _registrationSvc;
     

        public RegistrationStartupTask(IRegistrationSvc registrationSvc)
        {
            _registrationSvc = registrationSvc;
        }

        #region IServiceTask Members

        bool IServiceTask.Cancel
        {
            get => cancel;
            set
            {
                // Assigning false does nothing, so cancellation cannot be undone.
                if (value == true)
                {
                    cancel = true;
                    manualResetEvent.Set();
                }
            }
        }

        /// <summary>
        /// Progress is always reported as 0; StatusMessage carries the real state.
        /// </summary>
        int IServiceTask.StatusPercentComplete =>
            0;

        string IServiceTask.StatusMessage => status;

        #endregion

        object IServiceTask.Start(object[] parameters, IContext[] contexts)
        {
            bool forTestRun = false;

            // This is a special case for the PRM Updates
            if (contexts == null)
            {
                // With no dbContext, CallUpdates leaves the customer number empty and does not
                // email failures.
                CallUpdates(null, true);
                return null;
            }

            manualResetEvent = new ManualResetEvent(false);
            Thread thread = Thread.CurrentThread;
            // Marks the caller's thread as background so it does not keep the process alive while
            // it waits.
            thread.IsBackground = true;
            // The first run comes 10 seconds after start; later waits are set inside the loop.
            TimeSpan spanToRun = new TimeSpan(0, 0, 10);
            //  reload registration and license info for different registration intervals.
            DBContext context = contexts?[0] as DBContext;


            // Runs until cancelled; if the first context is not a DBContext, the loop never runs
            // and Start returns at once.
            while (cancel == false && context != null)
            {
                try
                {
                    status = "Waiting to run...";
                    // WaitOne returns early when Cancel calls Set; Reset then lets the next wait
                    // block for its full span.
                    manualResetEvent.WaitOne(spanToRun, false);
                    manualResetEvent.Reset();

                    if (cancel)
                    {
                        // continue goes back to the loop condition, which is now false, so Start
                        // returns.
                        continue;
                    }

                    // Each run after the first waits one hour, unless the replication branch below
                    // stretches it to 24 hours.
                    spanToRun = new TimeSpan(1, 0, 0);
                    //============================================================================
                    //This method checks reg date/time. If it is time to register, it sends errors 
                    //and downloads new licensing info.
                    if (_registrationSvc.CallRegistration(context, forTestRun))
                    {

                        status = "Worked";
                    }
                    else if (RegistrationSvc.ReplicationServer)
                    {
                        spanToRun = new TimeSpan(24, 0, 0);
                        status = "ReplicationServer";
                    }
                    else
                    {

                        status = "Failed";
                    }
                    //============================================================================
                }
                catch (Exception ex)
                {
                    Logging.LogException("PRMRegistration status: " + status + " Error: ", ex);
                    // Rethrowing leaves the while loop, so one failed run stops this task for
                    // good.
                    throw;
                }
            }

            return null;
        }

        // This calls any updates that the PRM needs.
        // This mmethod is called by the scheduling job and forced to update
        private void CallUpdates(DBContext dbContext, bool allowRestart)
        {
            try
            {
                // Stays empty when no dbContext is given, as in Start's null-contexts path.
                string customerNumber = "";

                if (dbContext != null)
                {
                    using (ObjectContext objectContext = dbContext.GetObjectContext("FrameworkBO.WebServices.CallUpdates"))
                    {
                        RegistrationInfo info = _registrationSvc.GetRegistrationInfo(objectContext);
                        customerNumber = info.CustomerNumber;
                    }
                }

                // Waits at most 60 seconds; on timeout the update task keeps running and the
                // method returns without an error, while a fault inside that time is thrown and
                // caught below.
                InstallationManager.PRMUpdates.GetAppServerUpdates(customerNumber, allowRestart).Wait(60000);
            }
            catch (Exception ex)
            {

                // Failures while reporting are swallowed, so CallUpdates never throws to its
                // caller.
                try
                {
                    ErrorReport errorReport = new ErrorReport(ex, null, "PRMUpdates.GetAppServerUpdates");
                    errorReport.LoadException("");

                    string msg = $"RegistrationStartupTask.CallUpdates - Message: {ex.Message}{Environment.NewLine}{errorReport.Report}";

                    if (dbContext != null)
                    {
                        // The report is emailed only when a dbContext exists; otherwise the error
                        // is dropped.
                        EmailSvc.SupportMonitor(dbContext, "Maintenance Job", msg, Logging.MyLogger);
                    }
                }
                catch (Exception) { }
            }
        }
    }
}
