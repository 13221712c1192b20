/*
 * Concrete unsubscribe group entity over EmailUnsubscribeGroupBase, adding nothing, with a factory
 * bound to an ObjectContext.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class EmailUnsubscribeGroup : EmailUnsubscribeGroupBase
    {
    }

    public class EmailUnsubscribeGroupFactory : ObjectFactory<EmailUnsubscribeGroup>
    {
        public EmailUnsubscribeGroupFactory(ObjectContext context) : base(context) { }
    }
}
