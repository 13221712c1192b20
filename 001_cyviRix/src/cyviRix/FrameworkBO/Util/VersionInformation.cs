using System;
using System.Data;
using System.Data.SqlClient;
using cyviRix.Framework.Interfaces;
using cyviRix.Framework.NeoWrapper;
using cyviRix.Framework.Service;

namespace cyviRix.FrameworkBO.Util
{
    /// <summary>
    /// Server task that tells a client the version of the server's database (VersionPRM), so a client cache
    /// can tell whether it was built from the same version.
    /// </summary>
    public class VersionInformation : SecuredSyncTask
    {
        public enum VersionInformationAction
        {
            DatabaseVersion
        }

        /// <summary>
        /// DatabaseVersion: one table with one row, the current version (PrmVersion) and sequence (PrmSeq).
        /// </summary>
        public override object Start(IDBContext dbContext, params object[] parameters)
        {
            var action = (VersionInformationAction)parameters[0];
            switch (action)
            {
                case VersionInformationAction.DatabaseVersion:
                    var dataSet = new DataSet();
                    using (var connection = new SqlConnection(dbContext.ConnectString))
                    using (var adapter = new SqlDataAdapter("SELECT PRMVersion AS PrmVersion, PRMSeq AS PrmSeq FROM VersionPRM WHERE Status = 0", connection))
                    {
                        adapter.Fill(dataSet);
                    }
                    return new PrmDataSetSerializer(dataSet, false);
                default:
                    throw new ArgumentOutOfRangeException(nameof(parameters), action, "Unknown version information action");
            }
        }
    }
}
