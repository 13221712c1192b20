/*
 * Maps a message status row, its key and Name, through the EntityObject base; no factory is
 * declared alongside it.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ListMessageStatus : EntityObject
    {
        public Guid ListMessageStatusUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string Name { get { return GetValue<string>(); } set { SetValue(value); } }
    }
}
