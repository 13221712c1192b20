/*
 * An entity type that adds no members to EntityObject, with a factory for creating and querying it
 * in an ObjectContext.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class RelUserPRMGroupUIConfiguration : EntityObject
    {
    }

    public class RelUserPRMGroupUIConfigurationFactory : ObjectFactory<RelUserPRMGroupUIConfiguration>
    {
        public RelUserPRMGroupUIConfigurationFactory(ObjectContext context) : base(context) { }
    }
}
