using System;
using Neo.Core;

namespace Neo.Extensions
{
    public static class ObjectContextExtensions
    {
        /// <summary>Sets the audit type of the context's next save.</summary>
        public static ObjectContext AuditType(this ObjectContext context, string auditType)
        {
            context.ExtendedProperties["AuditType"] = auditType;
            return context;
        }

        /// <summary>Sets the audit description of the context's next save.</summary>
        public static ObjectContext AuditDescription(this ObjectContext context, string auditDescription)
        {
            context.ExtendedProperties["AuditDescription"] = auditDescription;
            return context;
        }

        /// <summary>Names the patient the next save is audited for.</summary>
        public static ObjectContext AuditPatientId(this ObjectContext context, Guid patientUid)
        {
            context.ExtendedProperties["AuditPatientUid"] = patientUid;
            return context;
        }

        /// <summary>The next save writes no audit records.</summary>
        public static ObjectContext NoAudit(this ObjectContext context)
        {
            context.ExtendedProperties["NoAudit"] = true;
            return context;
        }

        public static T GetObject<T>(this ObjectContext context, Guid primaryKey)
        {
            return context.GetObject<T>((object)primaryKey);
        }
    }
}
