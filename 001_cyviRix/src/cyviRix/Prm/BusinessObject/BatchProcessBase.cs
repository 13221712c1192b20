/*
 * Holds the stored fields of a batch process: its type, name and creation time, its parameters,
 * run mode and status, and the application server to run on. It also keeps error text,
 * intermediate and summary XML, and the archive, auto-start-detail and parameter-reset flags.
 * BatchProcessDetail rows point to it through BatchProcessUid.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public abstract class BatchProcessBase : EntityObject
    {
        public bool Archive { get { return GetValue<bool>(); } set { SetValue(value); } }
        public bool AutoStartDetail { get { return GetValue<bool>(); } set { SetValue(value); } }
        public Guid BatchProcessTypeUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid BatchProcessUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public DateTime CreatedDateTime { get { return GetValue<DateTime>(); } set { SetValue(value); } }
        public bool DisableParametersReset { get { return GetValue<bool>(); } set { SetValue(value); } }
        public string Error { get { return GetValue<string>(); } set { SetValue(value); } }
        public string IntermediateXml { get { return GetValue<string>(); } set { SetValue(value); } }
        public string Name { get { return GetValue<string>(); } set { SetValue(value); } }
        public string Parameters { get { return GetValue<string>(); } set { SetValue(value); } }
        public string RunApplicationServer { get { return GetValue<string>(); } set { SetValue(value); } }
        public RunModes RunMode { get { return GetValue<RunModes>(); } set { SetValue(value); } }
        /// <summary>
        /// Explicit numbers 0 to 3; Normal is 0, which is also default(RunModes).
        /// </summary>
        public enum RunModes { Normal = 0, Local = 1, Stage = 2, Stopped = 3 }
        public Statuss Status { get { return GetValue<Statuss>(); } set { SetValue(value); } }
        /// <summary>
        /// Explicit numbers 0 to 9, with None as 0; WaitingForApproval (4) and AwaitingApproval (5)
        /// are separate members.
        /// </summary>
        public enum Statuss { None = 0, NotStarted = 1, Pending = 2, Scheduled = 3, WaitingForApproval = 4, AwaitingApproval = 5, Generated = 6, WaitingForUpload = 7, ReadyForExtraction = 8, Completed = 9 }
        public string SummaryXml { get { return GetValue<string>(); } set { SetValue(value); } }
    }
}
