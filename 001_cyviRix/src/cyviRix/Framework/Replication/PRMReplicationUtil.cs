using System;
using System.Collections.Concurrent;
using System.Globalization;
using cyviRix.Framework.Context;
using cyviRix.Framework.Interfaces;
using cyviRix.Prm.BusinessObject;
using log4net;
using Neo.Core;

namespace cyviRix.Framework.Replication
{
    /// <summary>
    /// Replication helpers of one database (one instance per database, shared by the process), and the static
    /// helpers replication uses for exceptions, flags and logging.
    /// </summary>
    public class PRMReplicationUtil
    {
        private static readonly ConcurrentDictionary<string, PRMReplicationUtil> _instances = new ConcurrentDictionary<string, PRMReplicationUtil>(StringComparer.OrdinalIgnoreCase);

        protected PRMReplicationUtil(IDBContext dbContext)
        {
            DBContext = dbContext;
        }

        /// <summary>The database these helpers work on.</summary>
        public IDBContext DBContext { get; }

        private DateTime? _firstInstallDate;

        /// <summary>
        /// When the database was first installed (the Replication.FirstInstallDate setting): the sync date of a
        /// table never synchronised; 1980-01-01 when none is recorded.
        /// </summary>
        public DateTime FirstInstallDate
        {
            get
            {
                if (!_firstInstallDate.HasValue)
                {
                    using (ObjectContext oc = DBContext.GetObjectContext(GetType().ToString(), true))
                    {
                        ReplicationSettings setting = new ReplicationSettingsFactory(oc).FindFirst("Name = {0}", "Replication.FirstInstallDate");
                        DateTime recorded;
                        _firstInstallDate = setting != null && DateTime.TryParse(setting.XMLValue, CultureInfo.InvariantCulture, DateTimeStyles.None, out recorded)
                            ? recorded : DateTime.Parse(ReplicationConstants._FirstInstallDate, CultureInfo.InvariantCulture);
                    }
                }
                return _firstInstallDate.Value;
            }
        }

        public static PRMReplicationUtil Instance(IDBContext dbContext)
        {
            return _instances.GetOrAdd(dbContext.DBContextString, k => new PRMReplicationUtil(dbContext));
        }

        /// <summary>The helpers of the pair's local (cache server) database.</summary>
        public static PRMReplicationUtil Instance(PRMServerPairContext servers)
        {
            return Instance(servers.CacheServer.PrmDatabase);
        }

        /// <summary>The helpers of the database the object context's data store reads.</summary>
        public static PRMReplicationUtil Instance(ObjectContext context)
        {
            return Instance(new DBContext(context.DbDataStore.DatabaseServer, context.DbDataStore.Database));
        }

        /// <summary>Whether the exception, or one of its inner exceptions, is of the given type.</summary>
        public static bool IsExceptionOfType(Exception exception, Type type)
        {
            for (Exception e = exception; e != null; e = e.InnerException)
            {
                if (type.IsInstanceOfType(e))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>A rule flag: "true"/"1" (any case) is true, anything else false.</summary>
        public static bool ToBool(string value)
        {
            return value != null && (value.Trim().Equals(bool.TrueString, StringComparison.OrdinalIgnoreCase) || value.Trim() == "1");
        }

        /// <summary>The replication logger of the pair's cache server ("Replication.&lt;server&gt;").</summary>
        public static ILog GetLogger(PRMServerPairContext servers)
        {
            return LogManager.GetLogger("Replication." + servers.CacheServer.Server);
        }
    }
}
