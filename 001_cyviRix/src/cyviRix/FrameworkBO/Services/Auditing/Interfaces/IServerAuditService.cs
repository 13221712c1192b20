/*
 * Writes one audit entry, described by an AuditEntryDto, on the server.
 */
using Neo.Core;
using cyviRix.FrameworkBO.Services.Auditing.Models;
using cyviRix.FrameworkBO.Util;

namespace cyviRix.FrameworkBO.Services.Auditing.Interfaces {
	public interface IServerAuditService {
		void WriteAudit(AuditEntryDto auditEntryDto);     
	}
}
