/*
 * Writes an audit entry for a Web API call through the framework's server audit writer, stamped
 * with the current user's id.
 */
using System;
using AppService.Core.Services.Users;
using cyviRix.FrameworkBO.Interfaces;

namespace AppService.Core.Services.Auditing
{
    /// <summary>
    /// Saves each entry at once in its own context on the server's database, as the current user.
    /// </summary>
    public class WebApiAuditService : IWebApiAuditService
    {
        private readonly IAppServerDbContext _appServerDbContext;
        private readonly ICurrentUserContext _currentUserContext;

        public WebApiAuditService(IAppServerDbContext appServerDbContext, ICurrentUserContext currentUserContext)
        {
            _appServerDbContext = appServerDbContext;
            _currentUserContext = currentUserContext;
        }

        public void WriteAudit(string description, string auditType, Guid patientUid, string changes = null)
        {
            // With no current user, the entry is written under Guid.Empty instead of failing.
            var userId = _currentUserContext.CurrentUser?.UserId ?? Guid.Empty;
            // A null changes argument is sent as an empty string.
            cyviRix.Framework.Audit.Auditing.WriteAuditServer(_appServerDbContext.DBContext, null, description, auditType, patientUid, changes ?? string.Empty, userId, null, Guid.Empty);
        }
    }
}
