/*
 * Holds one queued billing request with its parameters, its processed and failed flags, retry
 * counts, processed time, and error and diagnostic text.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class IcBillingRequestQueue : EntityObject
    {
        public string DiagnosticMessage { get { return GetValue<string>(); } set { SetValue(value); } }
        public string Error { get { return GetValue<string>(); } set { SetValue(value); } }
        /// <summary>
        /// IsFailed and IsProcessed are independent bools, and nothing in this class keeps them
        /// consistent.
        /// </summary>
        public bool IsFailed { get { return GetValue<bool>(); } set { SetValue(value); } }
        public bool IsProcessed { get { return GetValue<bool>(); } set { SetValue(value); } }
        public int MaxRetryAttempts { get { return GetValue<int>(); } set { SetValue(value); } }
        public string Name { get { return GetValue<string>(); } set { SetValue(value); } }
        /// <summary>
        /// ProcessedDate is not nullable, so a row that was never processed still reads a DateTime
        /// value.
        /// </summary>
        public DateTime ProcessedDate { get { return GetValue<DateTime>(); } set { SetValue(value); } }
        public string RequestParameters { get { return GetValue<string>(); } set { SetValue(value); } }
        public int RetryAttempts { get { return GetValue<int>(); } set { SetValue(value); } }
    }
}
