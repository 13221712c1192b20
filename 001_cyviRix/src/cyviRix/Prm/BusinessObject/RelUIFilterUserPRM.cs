/*
 * Maps a row that ties a UI filter to a user, with a filter type key, a free-text subtype and the
 * key of whoever last changed it. Only UIFilter also has an object view, resolved through the
 * UIFilterUid column.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class RelUIFilterUserPRM : EntityObject
    {
        public Guid LastModifiedByUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string SubType { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid UIFilterTypeUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid UIFilterUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid UserPRMUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public ListUIFilter UIFilter { get { return GetRelatedObject<ListUIFilter>("UIFilterUid"); } set { SetRelatedObject("UIFilterUid", value); } }
    }
}
