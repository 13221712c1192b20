using System;

namespace AppService.Core.Services.Auditing
{
    /// <summary>
    /// Writes audit entries for the current user of a service call.
    /// </summary>
    public interface IWebApiAuditService
    {
        void WriteAudit(string description, string auditType, Guid patientUid, string changes = null);
    }
}
