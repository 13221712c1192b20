/*
 * Maps a care plan list row with its Guid key and name. It lists its goal link rows through
 * RelCP_CarePlan_CP_GoalCP_CarePlan, matched on CP_CarePlanUid.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ListCP_CarePlan : EntityObject
    {
        public Guid CP_CarePlanUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string Name { get { return GetValue<string>(); } set { SetValue(value); } }
        public IEntityObjectList<RelCP_CarePlan_CP_Goal> RelCP_CarePlan_CP_GoalCP_CarePlan { get { return GetRelatedObjects<RelCP_CarePlan_CP_Goal>("CP_CarePlanUid"); } }
    }
}
