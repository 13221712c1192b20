/*
 * Wraps one caught exception together with the names of items that failed to commit. The
 * constructor seeds the list with a single item, and FailedToCommitItems returns that same list,
 * so callers can add more.
 */
using System;
using System.Collections.Generic;

namespace cyviRix.Framework.Replication
{
    public class ExceptionInfo
    {
        protected Exception _exception;
        protected List<string> _failedToCommitItems;

        public ExceptionInfo(Exception exception, string failedToCommitItem)
        {
            _exception = exception;
            _failedToCommitItems = new List<string>();
            _failedToCommitItems.Add(failedToCommitItem);
        }

        public List<string> FailedToCommitItems
        {
            get { return _failedToCommitItems; }
        }

        public Exception FaultException
        {
            get { return _exception; }
            set { _exception = value; }
        }
    }
}
