/*
 * Implements IAppServerAuditor by forwarding every call to Auditing. SaveAuditDataSet and
 * WriteAuditAsync pass a type name, a target method name and an argument array to ASyncNeoTasks
 * instead of calling Auditing themselves. The two StartSyncTask overloads start a server task
 * through a new ServiceTaskManager. SaveAudit, SecurityAudit and WriteAudit call Auditing directly
 * and return when it does.
 */
using System;
using System.Data;
using System.Data.SqlClient;

using cyviRix.Framework.NeoWrapper;
using cyviRix.Framework.Audit;
using cyviRix.Framework.Interfaces;
using cyviRix.Framework.Service;
using cyviRix.Prm.BusinessObject;
		
namespace cyviRix.Framework.Audit
{
	/// <summary>
	/// This class changes the auditing from blocking to non-blocking
	/// </summary>
	public class NonBlockingAuditor : IAppServerAuditor
	{
		public void SaveAuditDataSet(
			DataSet ds,
			string dbHost,
			string db,
			string auditType,
			Guid byUserUid,
			string machine,
			string auditDescription,
			Guid auditPatientUid)
		{
			// The argument array is matched to the target method by position, so its order must
			// follow the parameters of Auditing.SaveAuditDataSet. The array holds a reference to
			// ds, not a copy.
			ASyncNeoTasks.AddItem(
				typeof(Auditing).AssemblyQualifiedName, "SaveAuditDataSet",
				new object[] {
								 ds, dbHost, db, auditType,
								 byUserUid, machine, auditDescription,
								 auditPatientUid});
		}
	
		public bool SaveAudit(SqlTransaction xact,DataSet ds, 
			string auditType, 
			Guid byUserUid, 
			string machine, 
			string auditDescription, 
			Guid auditPatientUid)
		{
			// Runs inside the caller's transaction and returns Auditing's result.
			return Auditing.SaveAudit( xact, ds, auditType, byUserUid, machine, auditDescription, auditPatientUid);
		}

		public void SecurityAudit( IDBContext db, Guid userUid, string message, string workstation)
		{
			Auditing.SecurityAudit( db, userUid, message, workstation );
		}

		public void StartSyncTask(
		  IDBContext dbContext, string workstation, string message,
		  string auditType, Guid patientUid, string changes, Guid currentUid)
		{
			// The argument array leaves out tableName and uid, unlike the nine-argument overload.
			// dbContext travels separately as the task's context rather than inside the array.
			ServiceTaskManager serviceTaskManager = new ServiceTaskManager();
			serviceTaskManager.StartServerAsyncTask(
			  typeof(Auditing).AssemblyQualifiedName,
			  new object[]
				{
				  workstation, message, auditType, patientUid, changes,
				  currentUid},
			  true, new IContext[] { dbContext });
		  }

		public void StartSyncTask(
		  IDBContext dbContext, string workstation, string message,
		  string auditType, Guid patientUid, string changes, Guid currentUid,
		  string tableName, Guid uid)
		{
			ServiceTaskManager serviceTaskManager = new ServiceTaskManager();
			serviceTaskManager.StartServerAsyncTask(
			  typeof(Auditing).AssemblyQualifiedName,
			  new object[]
				{
				  workstation, message, auditType, patientUid, changes,
				  currentUid, tableName, uid},
			  true, new IContext[] { dbContext });
		  }

		public void WriteAudit(
		  IDBContext dbContext, string workstation, string message,
		  string auditType, Guid patientUid, string changes, Guid currentUid,
		  string tableName, Guid uid)
		{
			Auditing.WriteAuditServer(dbContext, workstation, message,
			  auditType, patientUid, changes, currentUid, tableName, uid);
		}

		public void WriteAuditAsync(IDBContext dbContext, string workstation, string message,
		  string auditType, Guid patientUid, string changes, Guid currentUid,
		  string tableName, Guid uid)
		{
			// Here dbContext goes inside the argument array, following the same parameter order
			// that WriteAudit uses for Auditing.WriteAuditServer.
			ASyncNeoTasks.AddItem(typeof(Auditing).AssemblyQualifiedName,
								  "WriteAuditServer", new object[]
													   {
														 dbContext, workstation, message,
														 auditType, patientUid, changes,
														 currentUid, tableName, uid});
		}
	}
}
