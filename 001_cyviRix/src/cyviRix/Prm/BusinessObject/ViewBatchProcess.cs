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
        public DateTime? CreatedDateTime { get { return GetValue<DateTime?>(); } set { SetValue(value); } }
        public string Name { get { return GetValue<string>(); } set { SetValue(value); } }
        public string RunMode { get { return GetValue<string>(); } set { SetValue(value); } }
        public string Status { get { return GetValue<string>(); } set { SetValue(value); } }
        public int? TotalCompletedItemsNull { get { return GetValue<int?>("TotalCompletedItems"); } set { SetValue(value, "TotalCompletedItems"); } }
        public string TotalDetailItems { get { return GetValue<string>(); } set { SetValue(value); } }
        public int? TotalDetailItemsNull { get { return GetValue<int?>("TotalDetailItems"); } set { SetValue(value, "TotalDetailItems"); } }
        public string TotalErrorItems { get { return GetValue<string>(); } set { SetValue(value); } }
        public int? TotalErrorItemsNull { get { return GetValue<int?>("TotalErrorItems"); } set { SetValue(value, "TotalErrorItems"); } }
        public string TotalGeneratedItems { get { return GetValue<string>(); } set { SetValue(value); } }
        public int? TotalGeneratedItemsNull { get { return GetValue<int?>("TotalGeneratedItems"); } set { SetValue(value, "TotalGeneratedItems"); } }
        public enum RunModes { Stage = 0 }
        public enum Statuss { BatchComplete = 0 }
    }

    public class ViewBatchProcessFactory : ObjectFactory<ViewBatchProcess>
    {
        public ViewBatchProcessFactory(ObjectContext context) : base(context) { }
    }
}
