/*
 * Concrete find control behavior that adds nothing to its abstract base, and its factory, which
 * creates instances in a given ObjectContext.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ListFindControlBehavior : ListFindControlBehaviorBase { }

    public class ListFindControlBehaviorFactory : ObjectFactory<ListFindControlBehavior>
    {
        public ListFindControlBehaviorFactory(ObjectContext context) : base(context) { }
    }
}
