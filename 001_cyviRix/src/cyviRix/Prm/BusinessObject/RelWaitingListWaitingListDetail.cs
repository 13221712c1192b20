/*
 * Maps a row that ties a waiting list detail to a waiting list, with a key of its own. All three
 * are raw Guid columns with no object views.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class RelWaitingListWaitingListDetail : EntityObject
    {
        public Guid RelWaitingListWaitingListDetailUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid WaitingListDetailUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid WaitingListUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
    }
}
