using Neo.Extensions;
using System;
using System.Data.Entity.Core.Objects;
using System.Diagnostics.Contracts;
using System.Transactions;

namespace Neo.Core
{
    public static class ObjectContextUtil
    {
        /// <summary>
        /// Passes the outstanding changes in this context to the underlying store using the connection that the context is using. The database context passes the auditType and auditDescription to the extension methods that create audit records for each entity. 
        /// </summary>
        /// <param name="objectContext">Object context used to save the changes.</param>
        /// <param name="auditType">Audit type.</param>
        /// <param name="auditDescription">Audit description.</param>
        public static void SaveChangesWithAudit(this ObjectContext objectContext, string auditType, string auditDescription)
        {
            // Both audit values are put on the context before the save call, so that save runs
            // with this audit type and description.
            objectContext.AuditType(auditType);
            objectContext.AuditDescription(auditDescription);
            objectContext.SaveChanges(true, 30, null, null);
        }
    }
}
