using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class VisitRos : EntityObject
    {
        public string AddendumNotes { get { return GetValue<string>(); } set { SetValue(value); } }
        public bool DenyFlag { get { return GetValue<bool>(); } set { SetValue(value); } }
        public bool IsAddendum { get { return GetValue<bool>(); } set { SetValue(value); } }
        public bool IsDelete { get { return GetValue<bool>(); } set { SetValue(value); } }
        public Guid LastModifiedByUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public DateTime LastModifiedDate { get { return GetValue<DateTime>(); } set { SetValue(value); } }
        public string Notes { get { return GetValue<string>(); } set { SetValue(value); } }
        public string RosSymptomName { get { return GetValue<string>(); } set { SetValue(value); } }
        public string RosSystemName { get { return GetValue<string>(); } set { SetValue(value); } }
        public int RosSystemSystemDisplayOrder { get { return GetValue<int>(); } set { SetValue(value); } }
        public Guid RosSystemUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public const string CurrentEntityName = "VisitRos";
    }

    public class VisitRosFactory : ObjectFactory<VisitRos>
    {
        public VisitRosFactory(ObjectContext context) : base(context) { }
    }
}
