/*
 * Holds only its own key, WaitingListDetailUid, through the EntityObject base.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class WaitingListDetail : EntityObject
    {
        public Guid WaitingListDetailUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
    }
}
