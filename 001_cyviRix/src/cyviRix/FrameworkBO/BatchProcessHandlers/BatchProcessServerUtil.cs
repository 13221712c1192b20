/*
 * Works out whether a batch process belongs to another application server and, if so, builds a
 * context for reaching it. The local server's URI comes from the current ServerRuntimeContext and
 * is compared with the process's RunApplicationServer. GetRemoteServerContext reloads the process
 * from the PRM database and returns null whenever it should run locally. For a remote server, it
 * reuses the given context's database server and database name.
 */
using System;
using cyviRix.Prm.BusinessObject;
using Neo.Framework;
using cyviRix.Framework.Context;
using cyviRix.Framework;
using Neo.Core;

namespace cyviRix.FrameworkBO.BatchProcessHandlers
{
	public class BatchProcessServerUtil
	{
		public string GetLocalServerUri()
		{
			ServerRuntimeContext serverRuntimeContext = ServerRuntimeContext.CurrentRuntimeContext;
			return serverRuntimeContext.GetURI;
		}

		/// <summary>
		/// The comparison is ordinal and ignores case, and an empty RunApplicationServer counts as
		/// local.
		/// </summary>
		public bool IsRunningOnRemoteServer (BatchProcess batchProcess)
		{
			string localUri = GetLocalServerUri();

			// If this batch process is configured to run on a different server, then
			// we are running it on a remote server.
			return (!string.IsNullOrEmpty(batchProcess.RunApplicationServer)) && string.Compare(localUri, batchProcess.RunApplicationServer, StringComparison.OrdinalIgnoreCase) != 0;
		}

		public PRMServerContext GetRemoteServerContext(PRMServerContext serverContext, Guid batchProcessUid)
		{
			using (ObjectContext objectContext = serverContext.PrmDatabase.GetObjectContext("BatchProcessServerUtil.GetRemoteServerContext", true, null))
			{
				BatchProcess batchProcess = objectContext.GetObjectFromTable<BatchProcess>(batchProcessUid, ObjectContext.LoadRules.OverrideAssigned);
				if (batchProcess == null)
					return null;

				if (string.IsNullOrEmpty(batchProcess.RunApplicationServer))
					return null;

				// Unlike IsRunningOnRemoteServer, this match is case-sensitive. A self-assignment
				// is cleared, set to Local and saved, so later calls stop at the empty check.
				if (batchProcess.RunApplicationServer == serverContext.GetURI)
				{
					batchProcess.RunApplicationServer = null;
					batchProcess.RunMode = BatchProcess.RunModes.Local;
					objectContext.SaveChanges();

					return null;
				}

				// Only the Host and Port of the stored value are used, and a value that isn't an
				// absolute URI makes this constructor throw.
				Uri uri = new Uri(batchProcess.RunApplicationServer);
				PRMServerContext remoteServer = new PRMServerContext(uri.Host, uri.Port, serverContext.PrmDatabase.Server, serverContext.PrmDatabase.Database, false);
				return remoteServer;
			}
		}
	}
}
