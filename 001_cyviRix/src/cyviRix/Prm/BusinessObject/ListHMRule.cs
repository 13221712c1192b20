/*
 * Health maintenance rule list entry, with its factory. Besides a Guid key, a Name and an Inactive
 * flag, it exposes the rule's procedure link rows as a collection.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ListHMRule : EntityObject
    {
        public Guid HMRuleUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public bool Inactive { get { return GetValue<bool>(); } set { SetValue(value); } }
        public string Name { get { return GetValue<string>(); } set { SetValue(value); } }
        /// <summary>
        /// Read-only accessor that returns the RelHMRuleProcedure rows whose "HMRuleUid" matches
        /// this rule. Rows are added or removed through the returned list, since the property has
        /// no setter.
        /// </summary>
        public IEntityObjectList<RelHMRuleProcedure> RelHMRuleProcedureHMRule { get { return GetRelatedObjects<RelHMRuleProcedure>("HMRuleUid"); } }
    }

    public class ListHMRuleFactory : ObjectFactory<ListHMRule>
    {
        public ListHMRuleFactory(ObjectContext context) : base(context) { }
    }
}
