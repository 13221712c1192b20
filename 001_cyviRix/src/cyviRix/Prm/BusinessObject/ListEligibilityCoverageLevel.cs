/*
 * Eligibility coverage level list entry with a Guid key and a Name. The accompanying factory
 * creates instances bound to a given ObjectContext.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ListEligibilityCoverageLevel : EntityObject
    {
        public Guid ListEligibilityCoverageLevelUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string Name { get { return GetValue<string>(); } set { SetValue(value); } }
    }

    public class ListEligibilityCoverageLevelFactory : ObjectFactory<ListEligibilityCoverageLevel>
    {
        public ListEligibilityCoverageLevelFactory(ObjectContext context) : base(context) { }
    }
}
