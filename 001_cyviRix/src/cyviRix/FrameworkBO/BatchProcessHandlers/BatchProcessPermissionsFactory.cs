using System;

namespace cyviRix.FrameworkBO.BatchProcessHandlers
{
	public class BatchProcessPermissionsFactory
	{
		/// <summary>
		/// The type id is ignored; every batch process type gets the same permissions.
		/// </summary>
		public IBatchProcessPermissions GetPermissionsForBatchProcessType(Guid batchProcessTypeUid)
		{
			//
			// For now we will just assume we are 
			// dealing with a PRM batch process.
			// We may decide to distinguish Imaging, PM and the others later on.
			//
			return new BatchProcessPermissions();
		}
	}
}
