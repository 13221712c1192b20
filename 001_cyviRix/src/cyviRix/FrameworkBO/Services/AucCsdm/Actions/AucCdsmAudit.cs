/*
 * Writes audit entries for the decision support reconcile flow by passing them to IAuditService,
 * tagged with the fixed audit type and the current machine name.
 */
using cyviRix.Framework.Interfaces;
using Neo.Core;
using System;

namespace cyviRix.FrameworkBO.Services.AucCsdm.Actions
{
    public class AucCdsmAudit : IAucCdsmAudit
    {
        private readonly IAuditService _auditService;

        public string AuditType => "auc-cdsm";

        public AucCdsmAudit(IAuditService auditService)
        {
            _auditService = auditService;
        }

        public void WriteAudit(ObjectContext objectContext, string changes, string description, Guid userUid, Guid patientUid)
        {
            var machineName = Environment.MachineName;

            // Null or empty change text is replaced by a placeholder, so the stored entry never
            // has blank changes.
            _auditService.WriteAudit(
                objectContext,
                !string.IsNullOrEmpty(changes) ? changes : "no custom text",
                userUid, patientUid, AuditType, description, machineName);
        }
    }
}
