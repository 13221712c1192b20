/*
 * Makes the abstract outbound transmission row concrete without adding anything, so its factory
 * has a type it can create.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class TransmissionOutbound : TransmissionOutboundBase
    {
    }

    public class TransmissionOutboundFactory : ObjectFactory<TransmissionOutbound>
    {
        public TransmissionOutboundFactory(ObjectContext context) : base(context) { }
    }
}
