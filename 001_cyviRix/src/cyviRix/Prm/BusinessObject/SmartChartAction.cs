/*
 * A smart chart action entity that takes all its columns from SmartChartActionBase, with a factory
 * bound to one ObjectContext.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class SmartChartAction : SmartChartActionBase
    {
    }

    public class SmartChartActionFactory : ObjectFactory<SmartChartAction>
    {
        public SmartChartActionFactory(ObjectContext context) : base(context) { }
    }
}
