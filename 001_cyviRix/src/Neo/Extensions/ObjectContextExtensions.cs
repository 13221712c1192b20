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
    }
}
