using System;
using System.Data.Common;
using System.IO;

namespace cyviRix.Framework.DB
{
    /// <summary>
    /// The client cache in a SQL Server Compact database file. SQL Server Compact does not run here (no
    /// provider for it is served), so opening a connection to the file is refused, naming the file.
    /// </summary>
    public class PrmSqlLibCe : PrmSqlLib
    {
        private readonly string databaseFile;

        public PrmSqlLibCe(string databaseFile)
        {
            this.databaseFile = databaseFile;
        }

        public override string DatabaseName { get { return Path.GetFileNameWithoutExtension(databaseFile); } }
        public override string DatabasePath { get { return databaseFile; } }
        public override bool DatabaseExist { get { return File.Exists(databaseFile); } }

        public override DbConnection CreateConnection() { throw Refused(); }
        public override DbCommand CreateCommand() { throw Refused(); }
        public override DbParameter CreateParameter(string name, object value) { throw Refused(); }
        public override void CreateDatabase() { throw Refused(); }

        public override bool DeleteDatabase(out string error)
        {
            error = null;
            try
            {
                File.Delete(databaseFile);
                return true;
            }
            catch (IOException e)
            {
                error = e.Message;
                return false;
            }
        }

        private NotSupportedException Refused()
        {
            return new NotSupportedException("SQL Server Compact is not available: cache database " + databaseFile);
        }
    }
}
