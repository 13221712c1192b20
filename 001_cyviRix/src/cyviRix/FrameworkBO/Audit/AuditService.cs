/*
 * Puts the static Auditing helpers behind the IAuditService interface so that callers can hold an
 * instance. Most methods forward their arguments unchanged. WriteAuditWithSave instead opens a
 * separate "Audit" object context on the same server and database as the caller's context. It
 * writes the entry there and saves that context itself, not the caller's context.
 */
using System;
using cyviRix.Framework.Audit;
using cyviRix.Framework.Context;
using cyviRix.Framework.Interfaces;
using Neo.Core;
using Neo.Extensions;

namespace cyviRix.FrameworkBO.Audit
{
    public class AuditService : IAuditService
    {
        /// <summary>
        /// Pure pass-through; this type holds no state of its own, so every call lands on the
        /// shared static Auditing routines.
        /// </summary>
        public void ResetAuditMessageRouting()
        {
            Auditing.ResetAuditMessageRouting();
        }

        public void StoredProcedureAudit(string dbServer, string dbDatabase, ObjectContext objectContext, string storedProcedure, string tableName, Guid rowPrimaryUid, string changes, Guid userPRMUid, string workstation, string description)
        {
            Auditing.StoredProcedureAudit(dbServer, dbDatabase, objectContext, storedProcedure, tableName, rowPrimaryUid, changes, userPRMUid, workstation, description);
        }

        /// <summary>
        /// This overload differs from the one above only in the extra originalName and newName
        /// values, which are forwarded unchanged.
        /// </summary>
        public void StoredProcedureAudit(string dbServer, string dbDatabase, ObjectContext objectContext, string storedProcedure, string tableName, Guid rowPrimaryUid, string changes, Guid userPRMUid, string workstation, string description, string originalName, string newName)
        {
            Auditing.StoredProcedureAudit(dbServer, dbDatabase, objectContext, storedProcedure, tableName, rowPrimaryUid, changes, userPRMUid, workstation, description, originalName, newName);
        }

        public void WriteAudit(ObjectContext oc, string xmlChanges, Guid userUid, Guid patientUid, string type, string description, string workstation)
        {
            Auditing.WriteAudit(oc, xmlChanges, userUid, patientUid, type, description, workstation);
        }

        /// <summary>
        /// This method is static, so callers reach it through the class rather than through an
        /// IAuditService instance. Every argument after oc defaults to null, so a caller names only
        /// the columns it has.
        /// </summary>
        public static void WriteAuditFull(ObjectContext oc, Guid? UserUid = null, Guid? PatientUid = null, Guid? RowPrimaryUid = null, DateTime? ChangeDate = null, string TableName = null, string XmlChanges = null, string Type = null, string Description = null, string Workstation = null)
        {
            Auditing.WriteAuditFull(oc, UserUid, PatientUid, RowPrimaryUid, ChangeDate, TableName, XmlChanges, Type, Description, Workstation);
        }

        public void WriteAuditExt(ObjectContext oc, string xmlChanges, Guid userUid, Guid patientUid, string type, string description, string workstation)
        {
            Auditing.WriteAuditExt(oc, xmlChanges, userUid, patientUid, type, description, workstation);
        }

        public void WriteAuditWithSave(ObjectContext oc, string changes, Guid userUid, Guid patientUid, string type, string description, string workstation)
        {
            // The cast requires the caller's context to be backed by an ISqlDataStore; any other
            // store type throws InvalidCastException before anything is written.
            var dataStore = (ISqlDataStore)oc.DbDataStore;
            DBContext dbContext = new DBContext(dataStore.DatabaseServer, dataStore.Database);
            // The new context is built from the caller's server and database names, so the entry
            // lands in the same database but is tracked apart from the caller's pending changes.
            using (ObjectContext auditOc = dbContext.GetObjectContext("Audit", true, null).NoAudit())
            {
                // The workstation argument is passed on with the entry.
                Auditing.WriteAudit(auditOc, changes, userUid, patientUid, type, description, workstation);
                // The save happens inside the using block, while auditOc is still open, and
                // commits only the entry written through auditOc.
                auditOc.SaveChanges(true, 30, null, null);
            }
        }
    }
}
