using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public abstract class RelServiceSitePersonWebBase : EntityObject
    {
        public DateTime LastModifiedDate { get { return GetValue<DateTime>(); } set { SetValue(value); } }
        public Inactives Inactive { get { return GetRelatedObject<Inactives>("InactiveUid"); } set { SetRelatedObject("InactiveUid", value); } }
    }
}
