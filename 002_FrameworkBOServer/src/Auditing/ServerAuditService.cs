/*
 * Writes one audit entry through the app server auditor against the server's database context,
 * after filling two missing fields in the entry.
 */
using FrameworkBO.Server.Interfaces;
using cyviRix.Framework.Interfaces;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.Services.Auditing.Interfaces;
using cyviRix.FrameworkBO.Services.Auditing.Models;
using Neo.Core;
using System;
using AuditEntryDto = cyviRix.FrameworkBO.Services.Auditing.AuditEntryDto;
namespace FrameworkBO.Server.Auditing
{
    public class ServerAuditService : IServerAuditService
    {
        /// <summary>
        /// Both dependencies come from the constructor and are used on every WriteAudit call.
        /// </summary>
        private readonly IAppServerAuditor appServerAuditor;
        private readonly IAppServerDbContext appServerDbContext;
        public ServerAuditService(
            IAppServerAuditor appServerAuditor,
            IAppServerDbContext appServerDbContext)
        {
            this.appServerAuditor = appServerAuditor;
            this.appServerDbContext = appServerDbContext;
        }

        public void WriteAudit(AuditEntryDto auditEntryDto)
        {
            // An empty or null workstation is replaced by this machine's name, and an empty or
            // null table name becomes an empty string; every other field is passed through
            // unchanged.
            appServerAuditor.WriteAuditAsync(
                 appServerDbContext.DBContext,
                 string.IsNullOrEmpty(auditEntryDto.Workstation) ? Environment.MachineName : auditEntryDto.Workstation,
                 auditEntryDto.Message,
                 auditEntryDto.AuditType,
                 auditEntryDto.PatientUid,
                 auditEntryDto.Changes,
                 auditEntryDto.UserUid,
                 string.IsNullOrEmpty(auditEntryDto.TableName) ? string.Empty : auditEntryDto.TableName,
                 auditEntryDto.RowUid
                 );
        }
    }
}
