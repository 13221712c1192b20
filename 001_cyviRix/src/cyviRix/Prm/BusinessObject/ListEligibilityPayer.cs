/*
 * Eligibility payer list entry with a Guid key, a Name and a payer organisation ID, plus the
 * factory that creates it in a given ObjectContext.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ListEligibilityPayer : EntityObject
    {
        public Guid ListEligibilityPayerUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string Name { get { return GetValue<string>(); } set { SetValue(value); } }
        public string PayerOrgID { get { return GetValue<string>(); } set { SetValue(value); } }
    }

    public class ListEligibilityPayerFactory : ObjectFactory<ListEligibilityPayer>
    {
        public ListEligibilityPayerFactory(ObjectContext context) : base(context) { }
    }
}
