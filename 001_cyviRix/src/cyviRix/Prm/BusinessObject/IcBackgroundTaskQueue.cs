/*
 * Holds one queued background task: the processor name and parameters to run, a priority flag,
 * send and success flags, retry counts and the last error.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class IcBackgroundTaskQueue : EntityObject
    {
        public string Error { get { return GetValue<string>(); } set { SetValue(value); } }
        /// <summary>
        /// IsSent and IsSuccessful are separate flags, so a task can read as sent and not
        /// successful.
        /// </summary>
        public bool IsSent { get { return GetValue<bool>(); } set { SetValue(value); } }
        public bool IsSuccessful { get { return GetValue<bool>(); } set { SetValue(value); } }
        public string ProcessorName { get { return GetValue<string>(); } set { SetValue(value); } }
        /// <summary>
        /// RetryAttempts and MaxRetryAttempts are stored counts, and nothing in this class compares
        /// them or stops retries.
        /// </summary>
        public int RetryAttempts { get { return GetValue<int>(); } set { SetValue(value); } }
        public DateTime SentDate { get { return GetValue<DateTime>(); } set { SetValue(value); } }
        public bool IsPriority { get { return GetValue<bool>(); } set { SetValue(value); } }
        public int MaxRetryAttempts { get { return GetValue<int>(); } set { SetValue(value); } }
        public string ProcessorParameters { get { return GetValue<string>(); } set { SetValue(value); } }
    }
}
