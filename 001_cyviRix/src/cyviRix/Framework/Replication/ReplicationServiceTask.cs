/*
 * Shared base for replication service tasks. It resolves which cache machine this computer is and
 * checks whether the master server allows downloads for it. Each remote or database call is
 * retried up to five times, and ReplicationExceptionUtil.HandleRetry decides whether a failure is
 * retried or rethrown. The cache machine UID and the logger are looked up on first use and kept in
 * instance fields. Cancel moves the shared _state field to terminate, which subclasses can watch
 * from their own Start loop.
 */
using System;
using System.Data.Common;
using System.Linq;
using System.Net;
using System.Security.Principal;
using System.Threading;
using System.Windows.Forms;
using ApplicationServer.Interfaces;
using cyviRix.Framework.Context;
using cyviRix.Framework.Interfaces;
using cyviRix.Framework.Net;
using cyviRix.FrameworkBO.Replication;
using log4net;
using Neo.Core;
using Neo.Core.Util;

namespace cyviRix.Framework.Replication
{
    /// <summary>
    ///   Common functionality for any replication service task
    /// </summary>
    public abstract class ReplicationServiceTask : IServiceTask
    {
        protected ILog _logger = null;

        /// <summary>
        /// Guid.Empty means the UID has not been resolved yet; GetCacheMachineUid fills it on first
        /// use.
        /// </summary>
        private Guid _cacheMachineUid = Guid.Empty;

        #region IServiceTask Members
        protected ReplicationServiceTaskState _state = ReplicationServiceTaskState.run;

        protected bool _cancel = false;
        public bool Cancel
        {
            get { return _cancel; }
            // Any assignment, even false, moves _state to terminate, so a running task cannot be
            // resumed by clearing Cancel.
            set
            {
                _cancel = value;
                _state = ReplicationServiceTaskState.terminate;
            }
        }

        public string StatusMessage
        {
            // Fixed text that does not follow _state or _cancel.
            get { return "Running"; }
        }

        public int StatusPercentComplete
        {
            get { return 0; }
        }

        /// <summary>
        /// Holds signal until next download. 
        /// </summary>
        protected ManualResetEvent _runNowEvent = new ManualResetEvent(false);

        /// <summary>
        /// Each concrete task supplies its own Start; the base class only provides the lookups used
        /// by it.
        /// </summary>
        public abstract object Start(object[] parameters, IContext[] contexts);
        #endregion

        #region methods
        /// <summary>
        /// Asks the master server over WCF whether this machine, identified by name and cache
        /// machine UID, may download, and returns false if it never gets an answer.
        /// </summary>
        public static bool IsDownloadEnabled(PRMServerPairContext servers, Guid cacheMachineUid)
        {
            bool returnValue = false;

            //Add Domain and username when handling User login and register 
            Register.HandleLoginAndRegister(servers);

            bool disposeClient = false;

            // Up to five attempts; a success breaks out at once, and a failure either continues or
            // rethrows, depending on HandleRetry and the attempt index.
            for (int i = 0; i < 5; i++)
            {
                WCFClientChannel<IReplicationUtilities> service = null;

                try
                {

                    service = WCFConnectionCache.GetClient<IReplicationUtilities>(servers.MasterServer.GetURI, null, null, true);
                    returnValue = WCFConnectionCache.Invoke<IReplicationUtilities, bool>(s => s.IsDownloadEnabled(servers.MasterServer.PrmDatabase, Environment.MachineName, cacheMachineUid), service, null);
                    break;
                }
                catch (Exception ex)
                {
                    // Records whether the failed channel should be disposed rather than kept, so
                    // the finally block below can act on it.
                    disposeClient = ReplicationExceptionUtil.IsDisposeAndCloseConection(ex);

                    // A master database without this stored procedure ends the loop without
                    // rethrowing, and the method then reports false.
                    if (PRMReplicationUtil.IsExceptionOfType(ex, typeof(NeoException)) && ex.ToString().Contains("Could not find stored procedure"))
                    {
                        break;
                    }

                    if (!ReplicationExceptionUtil.HandleRetry(ex, i))
                    {
                        throw;
                    }
                    continue;
                }
                finally
                {
                    // Runs on success, retry and rethrow alike, so each attempt's channel is
                    // released before the next one is opened.
                    service = ReplicationUtilities.DisposeConnection(service, ref disposeClient);
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Finds this machine's cache machine UID by trying, in turn, the local cache database, the
        /// master over WCF and the master database directly, and stops at the first non-empty
        /// result.
        /// </summary>
        public static Guid CacheMachineUid(PRMServerPairContext servers, bool validate)
        {
            Guid cacheMachineUid = Guid.Empty;

            string masterServerName = null;
            string CacheServerName = null;

            // Master server name may contain the site ID. We are removing the site ID for
            // replication cache configuration comparison.
            CacheServerName = getRootServerName(servers.CacheServer.Server);
            masterServerName = getRootServerName(servers.MasterServer.Server);

            // A cache server configured as localhost refers to this machine unless this machine is
            // itself the master; then the real DNS host name is used so the name can be compared.
            if (Equals(servers.CacheServer.Server.ToUpper(), "LOCALHOST") && !Equals(Environment.MachineName.ToUpper(), masterServerName.ToUpper()))
            {
                CacheServerName = Dns.GetHostName();
            }

            // Same substitution for a master configured as localhost, as long as this machine is
            // not the cache server.
            if (Equals(servers.MasterServer.Server.ToUpper(), "LOCALHOST") && !Equals(Environment.MachineName.ToUpper(), CacheServerName.ToUpper()))
            {
                masterServerName = Dns.GetHostName();
            }

            //Replace localhost with actual SQL DataSource as DB connection depends on SQL Datasource
            if (CacheServerName.ToUpper() == "LOCALHOST")
            {
                DbConnectionStringBuilder connectionString = new DbConnectionStringBuilder();
                connectionString.ConnectionString = servers.CacheServer.PrmDatabase.ConnectString;
                string Datasource = connectionString["data source"].ToString();
                CacheServerName = Datasource;
            }

            //if cache machine, get local uid
            if (string.Equals(Environment.MachineName, CacheServerName, System.StringComparison.OrdinalIgnoreCase))
            {
                for (int counter = 0; counter < 5; counter++)
                {
                    try
                    {
                        using (ReplicationUtilities r = new ReplicationUtilities())
                        {
                            cacheMachineUid = r.GetCacheMachineUid(servers.CacheServer.PrmDatabase, Environment.MachineName, CacheServerName);
                        }
                    }
                    catch (Exception ex)
                    {
                        if (!ReplicationExceptionUtil.HandleRetry(ex, counter))
                        {
                            throw;
                        }
                        continue;
                    }
                    // Reached only after a successful call, so any UID returned here, Guid.Empty
                    // included, ends the local attempts.
                    break;
                }
            }

            //if local call fails, try master
            if (cacheMachineUid.Equals(Guid.Empty) && string.Equals(Environment.MachineName, CacheServerName, System.StringComparison.OrdinalIgnoreCase) && servers.MasterServer.IsServerConnected)
            {
                bool disposeClient = false;

                for (int i = 0; i < 5; i++)
                {
                    WCFClientChannel<IReplicationUtilities> wcfConnection = null;

                    try
                    {
                        wcfConnection = WCFConnectionCache.GetClient<IReplicationUtilities>(servers.MasterServer.GetURI, null, null, true);
                        cacheMachineUid = WCFConnectionCache.Invoke<IReplicationUtilities, Guid>(s => s.GetCacheMachineUid(servers.MasterServer.PrmDatabase, Environment.MachineName, CacheServerName), wcfConnection, null);
                        break;
                    }
                    catch (Exception ex)
                    {
                        disposeClient = ReplicationExceptionUtil.IsDisposeAndCloseConection(ex);

                        if (!ReplicationExceptionUtil.HandleRetry(ex, i))
                        {
                            throw;
                        }
                        continue;
                    }
                    finally
                    {
                        wcfConnection = ReplicationUtilities.DisposeConnection(wcfConnection, ref disposeClient);
                    }
                }
            }

            // Last resort: query the master's database directly, which also covers machines that
            // are not the cache server.
            if (cacheMachineUid.Equals(Guid.Empty))
            {
                bool disposeClient = false;

                for (int i = 0; i < 5; i++)
                {
                    ReplicationUtilities r = new ReplicationUtilities();

                    try
                    {
                        using (r)
                        {
                            cacheMachineUid = r.GetCacheMachineUid(servers.MasterServer.PrmDatabase, System.Environment.MachineName, CacheServerName);
                        }
                    }
                    catch (Exception ex)
                    {
                        disposeClient = ReplicationExceptionUtil.IsDisposeAndCloseConection(ex);

                        if (!ReplicationExceptionUtil.HandleRetry(ex, i))
                        {
                            throw;
                        }
                        continue;
                    }
                    break;
                }
            }

            // With validate false the caller gets Guid.Empty back instead of an exception.
            if (validate && cacheMachineUid.Equals(Guid.Empty))
            {
                throw new ReplicationConfigurationException(String.Format("Replication cannot be performed because the master server’s configuration no longer matches the local configuration.\r\nURL={0}, CacheServerName={1}, MasterServerName={2}.", Environment.MachineName, CacheServerName, masterServerName));
            }

            return cacheMachineUid;
        }

        /// <summary>
        /// Get root server name from the Server Name specified in Server Cache Data
        /// Due to split cluster implementation, the server name may contain IP address or may be applicaiton name.
        /// </summary>
        /// <param name="serverName"></param>
        /// <returns></returns>
        private static string getRootServerName(string serverName)
        {
            // Master server name may contain the site ID. We are removing the site ID for
            // replication cache configuration comparison.
            string HostName = string.Empty;

            // Strips a domain suffix so names can be compared: "host1.site2" becomes "host1". An
            // IP literal is first reverse-resolved and its host name shortened the same way.
            IPAddress IpAddress;

            if (IPAddress.TryParse(serverName, out IpAddress))
            {
                IPHostEntry hostEntry = Dns.GetHostEntry(serverName);
                // If no host entry is returned, the result stays an empty string.
                if (hostEntry != null)
                {
                    HostName = hostEntry.HostName;

                    if (HostName.Contains("."))
                    {
                        // Keeps everything before the first dot; a name without a dot is returned
                        // unchanged.
                        HostName = HostName.Substring(0, HostName.IndexOf(".", StringComparison.Ordinal));
                    }
                }
            }
            else
            {
                if (serverName.Contains("."))
                {
                    HostName = serverName.Substring(0, serverName.IndexOf(".", StringComparison.Ordinal));
                }
                else
                {
                    HostName = serverName;
                }
            }
            return HostName;
        }

        /// <summary>
        /// Caches the UID after the first lookup. Because validate is true, an unresolved UID
        /// throws instead of being stored, and the next call tries again.
        /// </summary>
        protected Guid GetCacheMachineUid(PRMServerPairContext servers)
        {
            if (_cacheMachineUid.Equals(Guid.Empty))
            {
                _cacheMachineUid = CacheMachineUid(servers, true);
            }
            return _cacheMachineUid;
        }

        /// <summary>
        /// Creates the logger from the first server pair passed in and reuses it for later calls,
        /// whatever servers they pass.
        /// </summary>
        protected ILog Logger(PRMServerPairContext servers)
        {
            if (_logger == null)
            {
                _logger = PRMReplicationUtil.GetLogger(servers);
            }
            return _logger;
        }
        #endregion

    }
}
