using System;
using System.Data;
using System.Data.SqlClient;

namespace cyviRix.Framework.Interfaces
{
    /// <summary>
    /// The application server's audit writer: audits of saved data sets, security events and plain audit entries,
    /// written now or queued.
    /// </summary>
    public interface IAppServerAuditor
    {
        void SaveAuditDataSet(DataSet ds, string dbHost, string db, string auditType, Guid byUserUid, string machine, string auditDescription, Guid auditPatientUid);

        bool SaveAudit(SqlTransaction xact, DataSet ds, string auditType, Guid byUserUid, string machine, string auditDescription, Guid auditPatientUid);

        void SecurityAudit(IDBContext db, Guid userUid, string message, string workstation);

        void WriteAudit(IDBContext dbContext, string workstation, string message, string auditType, Guid patientUid, string changes, Guid currentUid, string tableName, Guid uid);

        void WriteAuditAsync(IDBContext dbContext, string workstation, string message, string auditType, Guid patientUid, string changes, Guid currentUid, string tableName, Guid uid);
    }
}
