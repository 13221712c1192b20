/*
 * An audit writer that names its AuditType and records changes for a user and patient.
 */
using System;
using Neo.Core;

namespace cyviRix.FrameworkBO.Services.AucCsdm.Actions {
	public interface IAucCdsmAudit {
		string AuditType { get; }
		void WriteAudit(ObjectContext objectContext, string changes, string description, Guid userUid, Guid patientUid);
	}
}
