/*
 * MessageNCPDP is an entity with nothing but its own key, MessageNCPDPUid, and it has no factory.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class MessageNCPDP : EntityObject
    {
        public Guid MessageNCPDPUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
    }
}
