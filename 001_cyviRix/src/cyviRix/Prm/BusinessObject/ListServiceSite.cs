/*
 * Makes the abstract service site base concrete, so that a factory can build service sites in an
 * ObjectContext.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ListServiceSite : ListServiceSiteBase { }

    public class ListServiceSiteFactory : ObjectFactory<ListServiceSite>
    {
        public ListServiceSiteFactory(ObjectContext context) : base(context) { }
    }
}
