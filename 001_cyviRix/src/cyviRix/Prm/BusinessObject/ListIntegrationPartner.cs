/*
 * Adds nothing to ListIntegrationPartnerBase; the factory creates and finds instances within a
 * given ObjectContext.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ListIntegrationPartner : ListIntegrationPartnerBase { }

    public class ListIntegrationPartnerFactory : ObjectFactory<ListIntegrationPartner>
    {
        public ListIntegrationPartnerFactory(ObjectContext context) : base(context) { }
    }
}
