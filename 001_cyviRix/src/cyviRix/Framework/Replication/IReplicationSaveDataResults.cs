/*
 * Declares a save outcome: a success flag, an exception, deleted item uids, failed-commit XML and
 * a read-only list of committed tables.
 */
using System;
using System.Collections.Generic;

namespace cyviRix.Framework.Replication
{
    #region IReplicationSaveDataResults

    public interface IReplicationSaveDataResults
	{
		bool Worked { get; set; }
        Exception Exception { get; set; }
		List<Guid> DeletedItems { get; set; }
		string FailedToCommitXML { get; set; }
		List<string> CommitedTables { get; }
	}
	#endregion	// IReplicationSaveDataResults
}
