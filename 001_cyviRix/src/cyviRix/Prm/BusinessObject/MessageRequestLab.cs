/*
 * An entity holding only its key, MessageRequestLabUid, with no other data or factory.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class MessageRequestLab : EntityObject
    {
        public Guid MessageRequestLabUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
    }
}
