/*
 * Declares how audit records are written: each call gives the object context, changes, user,
 * patient, type and description, and the workstation is optional and null by default.
 */
using System;
using Neo.Core;

namespace cyviRix.Framework.Interfaces
{
    /// <summary>
    /// Writes audit records.
    /// </summary>
    public interface IAuditService
    {
        void WriteAudit(ObjectContext oc, string xmlChanges, Guid userUid, Guid patientUid, string type, string description, string workstation = null);
        void WriteAuditWithSave(ObjectContext oc, string changes, Guid userUid, Guid patientUid, string type, string description, string workstation = null);
    }
}
