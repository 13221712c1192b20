/*
 * An entity with no typed properties of its own, plus a factory that creates and loads it in an
 * ObjectContext.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ChcInsurancePlan : EntityObject
    {
    }

    public class ChcInsurancePlanFactory : ObjectFactory<ChcInsurancePlan>
    {
        public ChcInsurancePlanFactory(ObjectContext context) : base(context) { }
    }
}
