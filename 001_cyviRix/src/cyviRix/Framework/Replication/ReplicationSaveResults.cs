/*
 * Carries the outcome of a replication save: a success flag, any exception, uids of deleted items,
 * a retry flag, an XML string for failed commits and the names of committed tables. A new instance
 * reads as not worked but retryable, with empty lists and an empty string. Dispose clears and
 * drops both lists, so DeletedItems and CommitedTables return null after it.
 */
using System;
using System.Collections.Generic;

namespace cyviRix.Framework.Replication
{
    [Serializable()]
    public class ReplicationSaveResults : IReplicationSaveDataResults, IDisposable
    {
        private bool _worked;
        private Exception _exception;
        private List<Guid> _deletedItems;
        private bool _retry;
        private string _failedToCommitXML;
        private List<string> _commitedTables;

        public ReplicationSaveResults()
        {
            _worked = false;
            _exception = null;
            _deletedItems = new List<Guid>();
            // Retry defaults to true, so a result left unfilled asks for a retry.
            _retry = true;
            _failedToCommitXML = string.Empty;
            _commitedTables = new List<string>();
        }

        public bool Worked
        {
            get { return _worked; }
            set { _worked = value; }
        }

        public Exception Exception
        {
            get { return _exception; }
            set { _exception = value; }
        }

        public List<Guid> DeletedItems
        {
            get { return _deletedItems; }
            set { _deletedItems = value; }
        }

        public bool Retry
        {
            get { return _retry; }
            set { _retry = value; }
        }

        public String FailedToCommitXML
        {
            get { return _failedToCommitXML; }
            set { _failedToCommitXML = value; }
        }

        /// <summary>
        /// There is no setter, so callers fill this list through the returned reference.
        /// </summary>
        public List<string> CommitedTables
        {
            get { return _commitedTables; }
        }

        public void Dispose()
        {
            // The check is needed because the DeletedItems setter can store null.
            if (_deletedItems != null)
            {
                // Clearing before nulling also empties the list for any caller still holding the
                // same reference.
                _deletedItems.Clear();
                _deletedItems = null;
            }
            
            if (_commitedTables != null)
            {
                _commitedTables.Clear();
                _commitedTables = null;
            }
        }
    }
}
