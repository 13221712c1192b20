/*
 * Maps a recipient row that exposes only its ListRecipientUid key.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ListRecipient : EntityObject
    {
        public Guid ListRecipientUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
    }
}
