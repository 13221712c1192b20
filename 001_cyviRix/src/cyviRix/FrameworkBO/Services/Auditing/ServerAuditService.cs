/*
 * Writes audit entries on background tasks so the caller does not wait for the database.
 * WriteAudit starts one task per entry and records it in runningTasks. Each task takes the
 * provider's DBContext and writes under a lock shared by all instances. Dispose blocks until every
 * recorded task has finished.
 */
namespace cyviRix.FrameworkBO.Services.Auditing
{
    using global::FrameworkBO.MobileNeo;
    using cyviRix.Framework.Audit;
    using cyviRix.Framework.Context;
    using cyviRix.Framework.Interfaces;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;

    public class ServerAuditService : IServerAuditService, IDisposable
    {
        #region Fields

        /// <summary>
        /// Static, so writes from every instance of the service run one at a time.
        /// </summary>
        private static readonly object AuditLock = new object();
        private readonly IDBContextProvider dbContextProvider;
        private readonly IList<Task> runningTasks = new List<Task>();
        #endregion Fields

        #region Constructors

        public ServerAuditService(IDBContextProvider dbContextProvider)
        {
            this.dbContextProvider = dbContextProvider;
        }

        #endregion Constructors

        #region Methods

        public void WriteAudit(AuditEntryDto auditEntryDto)
        {
            // The provider's DBContext is read inside the task when it runs, not at the moment of
            // the call.
            var task = Task.Run(() => { WriteAudit(new IContext[] { dbContextProvider.DBContext }, auditEntryDto); });

            this.runningTasks.Add(task);
        }

        private static void WriteAudit(IEnumerable<IContext> contexts, AuditEntryDto auditEntryDto)
        {
            var dbContext = contexts.OfType<DBContext>().FirstOrDefault();
            if (dbContext == null)
            {
                // Thrown inside the task, so it only faults that task; Dispose later waits on it
                // and discards the error.
                throw new ApplicationException("ServerAuditService.WriteAudit task called w/o a db Context");
            }

            lock (AuditLock)
            {
                // An empty workstation falls back to this machine's name, and a null or empty
                // table name becomes an empty string.
                Auditing.WriteAuditServer(dbContext,
                    String.IsNullOrEmpty(auditEntryDto.Workstation) ? Environment.MachineName : auditEntryDto.Workstation,
                    auditEntryDto.Message, auditEntryDto.AuditType, auditEntryDto.PatientUid, auditEntryDto.Changes, auditEntryDto.UserUid, String.IsNullOrEmpty(auditEntryDto.TableName) ? string.Empty : auditEntryDto.TableName, auditEntryDto.RowUid);
            }
        }

        #endregion Methods

        public void Dispose()
        {
            if (!this.runningTasks.Any())
            {
                return;
            }

            try
            {
                Task.WaitAll(this.runningTasks.ToArray());
            }
            catch (AggregateException ae)
            {
                // Returning true marks every inner exception as handled, so Dispose never rethrows
                // task failures.
                ae.Flatten().Handle(x =>
                {
                    return true;
                });
            }
        }
    }
}
