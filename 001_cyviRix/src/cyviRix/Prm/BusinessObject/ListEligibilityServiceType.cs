/*
 * Eligibility service type list entry, with its factory. Besides a Guid key and a Name, it carries
 * boolean flags for this service type.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ListEligibilityServiceType : EntityObject
    {
        public Guid ListEligibilityServiceTypeUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        /// <summary>
        /// Copay, EligibilityStatus, OtherCopay and SpecialtyCopay are four independent booleans.
        /// The class does not make them mutually exclusive, so any combination can be stored.
        /// </summary>
        public bool Copay { get { return GetValue<bool>(); } set { SetValue(value); } }
        public bool EligibilityStatus { get { return GetValue<bool>(); } set { SetValue(value); } }
        public string Name { get { return GetValue<string>(); } set { SetValue(value); } }
        public bool OtherCopay { get { return GetValue<bool>(); } set { SetValue(value); } }
        public bool SpecialtyCopay { get { return GetValue<bool>(); } set { SetValue(value); } }
    }

    public class ListEligibilityServiceTypeFactory : ObjectFactory<ListEligibilityServiceType>
    {
        public ListEligibilityServiceTypeFactory(ObjectContext context) : base(context) { }
    }
}
