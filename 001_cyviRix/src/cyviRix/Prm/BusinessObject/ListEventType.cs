/*
 * Event type list entity that exposes only its Guid key.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ListEventType : EntityObject
    {
        public Guid EventTypeUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
    }
}
