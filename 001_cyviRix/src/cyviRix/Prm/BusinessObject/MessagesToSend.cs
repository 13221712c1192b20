/*
 * An entity with only its Guid key, kept through the EntityObject base.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class MessagesToSend : EntityObject
    {
        public Guid MessagesToSendUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
    }
}
