/*
 * Writes a workflow log as one Audit row, with Type WorkflowLog, in an ObjectContext opened just
 * for that write. The public overloads differ only in how that context is obtained and, for the
 * string-description overload, in what is added to the log first. All of them end in SafeSave,
 * which builds the row, saves it and disposes the context.
 */
using System;
using System.Diagnostics;
using cyviRix.Framework.Interfaces;
using cyviRix.Framework.Reporting;
using Neo.Core;
using Neo.Extensions;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class AuditWorkflowLog : EntityObject
    {
        public const string AuditType = "WorkflowLog";

        /// <summary>Writes the workflow log as an audit row and saves it in a context of its own; a failure is only traced.</summary>
        public static void WriteWorkflowAuditWithSafeSave(ObjectContext context, WorkflowAuditWriteArgs args)
        {
            SafeSave(() => context.CreateSiblingContext(), args);
        }

        /// <summary>
        /// Takes its context from dbContext.GetObjectContext under the name AuditWorkflowLog,
        /// passing true.
        /// </summary>
        public static void WriteWorkflowAuditWithSafeSave(IDBContext dbContext, WorkflowAuditWriteArgs args)
        {
            SafeSave(() => dbContext.GetObjectContext("AuditWorkflowLog", true), args);
        }

        /// <summary>
        /// Appends a machine and process line, then any non-empty additionalInformation, to the
        /// caller's workflowLog, which keeps these lines afterward; workflowLog must not be null
        /// when either is added. The description is stored exactly as given.
        /// </summary>
        public static void WriteWorkflowAuditWithSafeSave(IDBContext dbContext, string workflowDescription, WorkflowLog workflowLog, bool includeRuntimeInformation = true, string additionalInformation = null)
        {
            if (includeRuntimeInformation)
                workflowLog.Add("Machine " + Environment.MachineName + ", process " + Process.GetCurrentProcess().ProcessName);
            if (!string.IsNullOrEmpty(additionalInformation))
                workflowLog.Add(additionalInformation);
            WriteWorkflowAuditWithSafeSave(dbContext, new WorkflowAuditWriteArgs { WorkflowDescription = workflowDescription, WorkflowLog = workflowLog, UseWorkflowDescriptionAsProvided = true });
        }

        /// <summary>
        /// createContext runs inside the try, so a failure to open the context is traced like a
        /// failed save. Example: the description Import with UseWorkflowDescriptionAsProvided false
        /// is stored as Workflow: Import, and a null WorkflowLog leaves Changes null.
        /// </summary>
        static void SafeSave(Func<ObjectContext> createContext, WorkflowAuditWriteArgs args)
        {
            try
            {
                using (ObjectContext oc = createContext().NoAudit())
                {
                    Audit audit = new AuditFactory(oc).CreateObject();
                    audit.Type = AuditType;
                    audit.ChangeDate = DateTime.Now;
                    audit.Workstation = Environment.MachineName;
                    audit.Description = args.UseWorkflowDescriptionAsProvided ? args.WorkflowDescription : "Workflow: " + args.WorkflowDescription;
                    audit.Changes = args.WorkflowLog?.ToXML();
                    oc.SaveChanges();
                }
            }
            catch (Exception ex)
            {
                Trace.TraceError("AuditWorkflowLog: " + ex);
            }
        }
    }
}
