/*
 * The concrete form of RelServiceSitePersonWebBase. It adds nothing, so the factory has a type it
 * can instantiate, since the base is abstract.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class RelServiceSitePersonWeb : RelServiceSitePersonWebBase
    {
    }

    public class RelServiceSitePersonWebFactory : ObjectFactory<RelServiceSitePersonWeb>
    {
        public RelServiceSitePersonWebFactory(ObjectContext context) : base(context) { }
    }
}
