/*
 * An entity holding only its key, MessageRequestReferralUid, with no other data or factory.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class MessageRequestReferral : EntityObject
    {
        public Guid MessageRequestReferralUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
    }
}
