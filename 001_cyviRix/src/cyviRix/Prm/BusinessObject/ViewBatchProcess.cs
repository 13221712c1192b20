/*
 * Entity object for a batch process row: its name, type, archive text, creation time, run mode,
 * status and four item counters, with a factory built on an ObjectContext. Each counter comes both
 * as a plain int and as a nullable twin. Run mode and status are typed as the nested enums rather
 * than raw ints.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ViewBatchProcess : EntityObject
    {
        public string Archive { get { return GetValue<string>(); } set { SetValue(value); } }
        public int BatchProcessType { get { return GetValue<int>(); } set { SetValue(value); } }
        public Guid BatchProcessUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        /// <summary>
        /// This is the only nullable date here, so callers must handle null.
        /// </summary>
        public DateTime? CreatedDateTime { get { return GetValue<DateTime?>(); } set { SetValue(value); } }
        public string Name { get { return GetValue<string>(); } set { SetValue(value); } }
        public RunModes RunMode { get { return GetValue<RunModes>(); } set { SetValue(value); } }
        public Statuss Status { get { return GetValue<Statuss>(); } set { SetValue(value); } }
        public int TotalCompletedItems { get { return GetValue<int>(); } set { SetValue(value); } }
        /// <summary>
        /// Each Null twin names its counter's column explicitly and reads it as int?, so a missing
        /// count can be seen and written as null instead of through the plain int property.
        /// </summary>
        public int? TotalCompletedItemsNull { get { return GetValue<int?>("TotalCompletedItems"); } set { SetValue(value, "TotalCompletedItems"); } }
        public int TotalDetailItems { get { return GetValue<int>(); } set { SetValue(value); } }
        public int? TotalDetailItemsNull { get { return GetValue<int?>("TotalDetailItems"); } set { SetValue(value, "TotalDetailItems"); } }
        public int TotalErrorItems { get { return GetValue<int>(); } set { SetValue(value); } }
        public int? TotalErrorItemsNull { get { return GetValue<int?>("TotalErrorItems"); } set { SetValue(value, "TotalErrorItems"); } }
        public int TotalGeneratedItems { get { return GetValue<int>(); } set { SetValue(value); } }
        public int? TotalGeneratedItemsNull { get { return GetValue<int?>("TotalGeneratedItems"); } set { SetValue(value, "TotalGeneratedItems"); } }
        /// <summary>The batch process's run modes and statuses (the view reads BatchProcess's columns); BatchComplete is Completed.</summary>
        public enum RunModes { Normal = 0, Local = 1, Stage = 2, Stopped = 3 }
        /// <summary>
        /// Because BatchComplete is defined as Completed, both are 9 and compare equal, and a
        /// switch can hold a case for only one of them. The explicit numbers tie each member to a
        /// stored int, so members must keep their values.
        /// </summary>
        public enum Statuss { None = 0, NotStarted = 1, Pending = 2, Scheduled = 3, WaitingForApproval = 4, AwaitingApproval = 5, Generated = 6, WaitingForUpload = 7, ReadyForExtraction = 8, Completed = 9, BatchComplete = Completed }
    }

    public class ViewBatchProcessFactory : ObjectFactory<ViewBatchProcess>
    {
        public ViewBatchProcessFactory(ObjectContext context) : base(context) { }
    }
}
