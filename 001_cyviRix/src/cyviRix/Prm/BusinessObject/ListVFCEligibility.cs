/*
 * Exposes only the Guid key of an eligibility row, VFCEligibilityUid, with a factory that builds
 * such rows in an ObjectContext.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ListVFCEligibility : EntityObject
    {
        public Guid VFCEligibilityUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
    }

    public class ListVFCEligibilityFactory : ObjectFactory<ListVFCEligibility>
    {
        public ListVFCEligibilityFactory(ObjectContext context) : base(context) { }
    }
}
