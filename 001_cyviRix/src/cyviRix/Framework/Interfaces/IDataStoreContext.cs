using System;

namespace cyviRix.Framework.Interfaces
{
    /// <summary>
    /// The database a data service call works on, with who asks and from where, and what to audit (the user, the
    /// workstation, a description and patient for the audit rows).
    /// </summary>
    public interface IDataStoreContext : IDBContext
    {
        string DBServer { get; set; }
        Guid LastModifiedByUid { get; set; }
        string ClientMachineName { get; set; }
        string AuditDescription { get; set; }
        Guid AuditPatientUid { get; set; }
        AuditModes AuditMode { get; set; }
        bool DisableRetry { get; set; }
    }
}
