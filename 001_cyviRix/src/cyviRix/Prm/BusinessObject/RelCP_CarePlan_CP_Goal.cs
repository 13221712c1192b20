/*
 * Joins a care plan to a goal. Each side appears both as a Guid column and as a ListCP_CarePlan or
 * ListCP_Goal navigation over that same column. A factory creates these rows in an ObjectContext.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class RelCP_CarePlan_CP_Goal : EntityObject
    {
        public Guid RelCP_CarePlan_CP_GoalUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        /// <summary>
        /// This navigation and CP_CarePlanUid below share one column, so either can set the link.
        /// </summary>
        public ListCP_CarePlan CP_CarePlan { get { return GetRelatedObject<ListCP_CarePlan>("CP_CarePlanUid"); } set { SetRelatedObject("CP_CarePlanUid", value); } }
        public Guid CP_CarePlanUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public ListCP_Goal CP_Goal { get { return GetRelatedObject<ListCP_Goal>("CP_GoalUid"); } set { SetRelatedObject("CP_GoalUid", value); } }
        public Guid CP_GoalUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
    }

    public class RelCP_CarePlan_CP_GoalFactory : ObjectFactory<RelCP_CarePlan_CP_Goal>
    {
        public RelCP_CarePlan_CP_GoalFactory(ObjectContext context) : base(context) { }
    }
}
