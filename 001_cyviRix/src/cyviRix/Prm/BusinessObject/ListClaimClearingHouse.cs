/*
 * Maps a claim clearing house row with inactive and eligibility flags and a TransmissionAQN
 * string. Columns go through GetValue and SetValue. The factory binds the type to an
 * ObjectContext.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ListClaimClearingHouse : EntityObject
    {
        public Guid ClaimClearingHouseUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public bool Inactive { get { return GetValue<bool>(); } set { SetValue(value); } }
        public bool IsEligibility { get { return GetValue<bool>(); } set { SetValue(value); } }
        public string TransmissionAQN { get { return GetValue<string>(); } set { SetValue(value); } }
    }

    public class ListClaimClearingHouseFactory : ObjectFactory<ListClaimClearingHouse>
    {
        public ListClaimClearingHouseFactory(ObjectContext context) : base(context) { }
    }
}
