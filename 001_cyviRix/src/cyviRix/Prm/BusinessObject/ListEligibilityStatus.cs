/*
 * Eligibility status list entry that pairs a Guid key with an ANSICode and has no Name column. The
 * factory binds instances to an ObjectContext.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ListEligibilityStatus : EntityObject
    {
        public string ANSICode { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid EligibilityStatusUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
    }

    public class ListEligibilityStatusFactory : ObjectFactory<ListEligibilityStatus>
    {
        public ListEligibilityStatusFactory(ObjectContext context) : base(context) { }
    }
}
