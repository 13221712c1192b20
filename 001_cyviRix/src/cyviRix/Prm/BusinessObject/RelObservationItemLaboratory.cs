/*
 * An entity that declares no properties of its own, plus a factory bound to an ObjectContext that
 * builds it.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class RelObservationItemLaboratory : EntityObject
    {
    }

    public class RelObservationItemLaboratoryFactory : ObjectFactory<RelObservationItemLaboratory>
    {
        public RelObservationItemLaboratoryFactory(ObjectContext context) : base(context) { }
    }
}
