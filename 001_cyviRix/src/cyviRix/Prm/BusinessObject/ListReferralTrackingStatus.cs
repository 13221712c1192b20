/*
 * Maps a referral tracking status row, made of a key, a name and an inactive flag. A factory
 * creates and finds these rows in an ObjectContext.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ListReferralTrackingStatus : EntityObject
    {
        public bool Inactive { get { return GetValue<bool>(); } set { SetValue(value); } }
        public string Name { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid ReferralTrackingStatusUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
    }

    public class ListReferralTrackingStatusFactory : ObjectFactory<ListReferralTrackingStatus>
    {
        public ListReferralTrackingStatusFactory(ObjectContext context) : base(context) { }
    }
}
