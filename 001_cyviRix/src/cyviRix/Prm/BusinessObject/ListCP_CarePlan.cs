using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ListCP_CarePlan : EntityObject
    {
        public Guid CP_CarePlanUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string RelCP_CarePlan_CP_GoalCP_CarePlan { get { return GetValue<string>(); } set { SetValue(value); } }
    }
}
