/*
 * Static startup helpers for the server process. Initialize publishes the runtime context both as
 * AppDomain data under "RuntimeContext" and on SqlLib. It then runs SQL modifier initialization,
 * entity map registration and the AutoMapper server configuration, in that order.
 * SetThreadPoolMaxThreads optionally caps the thread pool using the ThreadPoolSize app setting.
 */
using cyviRix.Framework.Context;
using cyviRix.Framework.DB;
using cyviRix.Framework.NeoWrapper;
using cyviRix.FrameworkBO.Mappers;
using Neo.Core.Util;
using Prm = cyviRix.Prm.BusinessObject;
using System.Threading;
using System;
using System.Configuration;

namespace cyviRix.FrameworkBO.Util
{
    public class DefaultServerSetup
    {
        public static void Initialize(ServerRuntimeContext serverRuntimeContext)
        {
            // Stores the context in the current AppDomain under the key "RuntimeContext", so code
            // can fetch it later with GetData.
            AppDomain.CurrentDomain.SetData("RuntimeContext", serverRuntimeContext);

            SqlLib.ServerRuntimeContext = serverRuntimeContext;
            SqlModifier.Init();

            Type type = typeof(cyviRix.Prm.BusinessObject.ListAgeGroup);
            DefaultEntityMapFactory.Register();
            AutoMapperConfigureFrameworkBOServer.Init();
        }

        public static void SetThreadPoolMaxThreads(string configFile, Action<string> logDebug = null, Action<string, Exception> logException = null)
        {
            // The value is read from the running application's own configuration through
            // ConfigurationManager. A missing key leaves the thread pool unchanged.
            string threadPoolSizeValue = ConfigurationManager.AppSettings["ThreadPoolSize"];
            if (null != threadPoolSizeValue)
            {
                try
                {
                    // Non-numeric or out-of-range text throws, and the catch below handles it. A
                    // value of zero or less is silently skipped. For example, "8" calls
                    // SetMaxThreads(8, 8), capping both worker and completion-port threads.
                    int threads = Convert.ToInt32(threadPoolSizeValue);
                    if (threads > 0)
                    {
                        ThreadPool.SetMaxThreads(threads, threads);
                        if (null != logDebug)
                        {
                            logDebug("Set system thread pool max threads to " + threads);
                        }
                    }
                }
                catch (Exception e)
                {
                    // Both callbacks are optional, and the exception is swallowed whether or not
                    // one is supplied.
                    if (null != logException)
                    {
                        logException("Failed to set system thread pool max size.", e);
                    }
                }
            }
        }
    }
}
