using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using ApplicationServer.Interfaces;
using cyviRix.Framework.Interfaces;
using cyviRix.Prm.BusinessObject;
using Neo.Core;

namespace cyviRix.Framework.Context
{
    /// <summary>
    /// The running application server: its host, port, service name, database and settings. The current one is kept
    /// in the application domain's "RuntimeContext" data slot.
    /// </summary>
    public class ServerRuntimeContext : ServerContext, IServerRuntimeContext
    {
        public ServerRuntimeContext(string server, int port) : base(server, port) { }

        public static ServerRuntimeContext CurrentRuntimeContext
        {
            get { return AppDomain.CurrentDomain.GetData("RuntimeContext") as ServerRuntimeContext; }
            set { AppDomain.CurrentDomain.SetData("RuntimeContext", value); }
        }

        /// <summary>The user (UserPRMUid) the current server call runs for.</summary>
        [ThreadStatic]
        private static Guid _currentUser;

        public static Guid CurrentUser
        {
            get { return _currentUser; }
            set { _currentUser = value; }
        }

        public string ServiceName { get; set; }

        /// <summary>The product database this server serves.</summary>
        public DBContext DBConnection { get; set; }
        IDBContext IServerRuntimeContext.DBConnection => DBConnection;

        /// <summary>The cache servers that replicate with this server.</summary>
        public List<PRMServerPairContext> ReplicationClients { get; } = new List<PRMServerPairContext>();

        /// <summary>This server's version for a replication partner's version check: &lt;VersionCheck Version=".."/&gt;.</summary>
        public string VersionCheckXML
        {
            get { return new System.Xml.Linq.XElement("VersionCheck", new System.Xml.Linq.XAttribute("Version", typeof(IReplicationUtilities).Assembly.GetName().Version)).ToString(); }
        }

        public string MobileAPIKey { get; set; }

        public MobileApiSettings MobileAPISettings { get; set; }

        /// <summary>Whether the server checks the database against its licence.</summary>
        public bool ValidateLicense { get; set; } = true;

        public string GetURI => "net.tcp://" + Server + ":" + Port + "/";

        /// <summary>The file version of the named assembly in the server's folder, or empty when it isn't there.</summary>
        public string GetAssemblyVersion(string assemblyFileName)
        {
            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, assemblyFileName);
            return File.Exists(path) ? FileVersionInfo.GetVersionInfo(path).FileVersion ?? string.Empty : string.Empty;
        }

        /// <summary>
        /// The schema version of the product database: the string value of the product parameter named after the
        /// database, which the schema update (and the cache sync) record.
        /// </summary>
        public string GetPRMDBVersion(IDBContext dbContext)
        {
            using (ObjectContext context = dbContext.GetObjectContext(GetType().Name + "::GetPRMDBVersion"))
            {
                return ListProductParameter.GetParameterValueString(context, dbContext.Database) ?? string.Empty;
            }
        }
    }
}
