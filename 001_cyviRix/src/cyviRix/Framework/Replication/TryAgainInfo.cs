using System;
using System.Collections.Generic;
using System.Data;

namespace cyviRix.Framework.Replication
{
    public class TryAgainInfo
    {
        protected DataRow _row;
        protected Exception _exception;

        public TryAgainInfo(DataRow row, Exception exception)
        {
            _row = row;
            _exception = exception;
        }

        /// <summary>
        /// A row queued without an exception, as the regrouping does for parent and child rows.
        /// </summary>
        public TryAgainInfo(DataRow row)
            : this(row, null)
        {
            _row = row;
        }

        public DataRow Row
        {
            get { return _row; }
            set { _row = value; }
        }
        public Exception FaultException
        {
            get { return _exception; }
            set { _exception = value; }
        }
    }

    /// <summary>
    /// Two entries compare equal when their rows hold the same values, not only when they are the
    /// same DataRow instance.
    /// </summary>
    internal class TryAgainInfoDataRowComparer : IEqualityComparer<TryAgainInfo>
    {
        public bool Equals(TryAgainInfo x, TryAgainInfo y)
        {
            //Check whether the compared objects reference the same data.
            if (Object.ReferenceEquals(x, y)) return true;

            //Check whether any of the compared objects is null.
            if (Object.ReferenceEquals(x, null) || Object.ReferenceEquals(y, null))
                return false;

            //Check whether either the data row contents are equal.
            return DataRowComparer.Default.Equals(x.Row, y.Row);
        }

        public int GetHashCode(TryAgainInfo tryAgainInfo)
        {
            //Check whether the object is null
            if (Object.ReferenceEquals(tryAgainInfo, null) || tryAgainInfo.Row == null) return 0;

            //Get hash code for the input data row object.
            return DataRowComparer.Default.GetHashCode(tryAgainInfo.Row);

        }
    }
}
