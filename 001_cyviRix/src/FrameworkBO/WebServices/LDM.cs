using log4net;
using LDM.Bridge;
using System;
using System.Diagnostics;
using System.Linq;
using ApplicationServer.Interfaces;
using cyviRix.Prm.BusinessObject;
using cyviRix.JobEngine.Jobs;
using cyviRix.Framework.Util;
using Neo.Core;
using cyviRix.FrameworkBO;
namespace FrameworkBO.WebServices
{
    /// <summary>
    /// Job and startup task that updates the LDM Bridge cache
    /// </summary>
    public class LDM : JobBase, IStartupTask
    {
        /// <summary>
        /// Static, so the format from one Startup call applies to every LDM instance and to later
        /// scheduled jobs.
        /// </summary>
        protected static string format = "pdf";
        protected log4net.ILog appServerLogger;

        /// <summary>
        /// Initializes a new instance of the LDM class.
        /// </summary>
        public LDM()
        {
        }

        /// <summary>
        /// Starts the job
        /// </summary>
        /// <param name="eo">The job to run</param>
        /// <param name="dbContext">The database context to use</param>
        public override void StartJob(JobHistory eo, cyviRix.Framework.Interfaces.IDBContext dbContext, string sParams)
        { 
           UpdateCache();
        }

        /// <summary>
        /// Does the actual update of the cache
        /// </summary>
        protected void UpdateCache()
        {
            // The cache and service are rebuilt on every run, so proxy configuration changes are
            // picked up without a restart.
            BridgeService service = GetBridgeService();

            Stopwatch watch = new Stopwatch();
            watch.Start();
            if (appServerLogger != null)
                Logging.LogMessage(appServerLogger, "Updating the LDM Bridge cache for format " + format);
            // The elapsed time is logged only on success; an exception here skips the completion
            // message and goes to the caller.
            service.ProcessCacheImagesRequest(true, null);
            if (appServerLogger != null)
                Logging.LogMessage(appServerLogger, "Completed update of the LDM Bridge cache in " + watch.ElapsedMilliseconds.ToString() + "ms");
        }

        /// <summary>
        /// Gets an instance of the Bridge service
        /// </summary>
        protected BridgeService GetBridgeService()
        {
            if (appServerLogger != null)
                Logging.LogMessage(appServerLogger, "Setting up the LDM Bridge Service");
            BridgeCache cache = new BridgeCache();
            cache.WebProxy = Framework.Net.PRMWebProxy.GetConfigWebProxy();
            cache.CachePath = cyviRix.Framework.Util.CommonStorageLib.BaseFolder + "\\LDM_Cache";
            cache.Format = LDM.format;
            BridgeService service = new BridgeService(cache);
            service.WebProxy = Framework.Net.PRMWebProxy.GetConfigWebProxy();
            if (appServerLogger != null)
                Logging.LogMessage(appServerLogger, "Set up the LDM Bridge Service in path " + cache.CachePath);
            return service;
        }

        /// <summary>
        /// Starts or re-starts the component (usually from a management console application).
        /// </summary>
        /// <param name="parameters">Optional parameters; the first one is the cache format</param>
        public bool Startup(ILog appServerLogger, params object[] parameters)
        {             
            this.appServerLogger = appServerLogger;
            //check to see what kind of format parameter was passed in
            if (parameters != null && parameters.Length > 0)
            {
                // The cast throws if the first parameter is not a string; a null parameter sets
                // the format to null.
                format = (String)parameters[0];
            }

            //log what kind of format we are using
            appServerLogger.Warn("LDM is using format of " + format);
            UpdateCache();                        
            return true;
        }

        /// <summary>
        /// Stops the component.
        /// </summary>
        public bool Stop()
        {            
            return true;
        }
    }
}
