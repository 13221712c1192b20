/*
 * Ties a corporation to an insurance plan and a payer contact for an optional
 * effective-to-expiration window, plus a factory bound to an ObjectContext.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class RelEmployerInsurancePlan : EntityObject
    {
        public Guid CorporationUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        /// <summary>
        /// Both dates are nullable, unlike the plain DateTime dates on most other rows here, so
        /// either may be absent.
        /// </summary>
        public DateTime? EffectiveDate { get { return GetValue<DateTime?>(); } set { SetValue(value); } }
        public DateTime? ExpirationDate { get { return GetValue<DateTime?>(); } set { SetValue(value); } }
        /// <summary>
        /// Each navigation uses the same column as its Uid property, so InsurancePayerContact with
        /// InsurancePayerContactUid, and InsurancePlan with InsurancePlanUid, are paired views of
        /// one link.
        /// </summary>
        public InsurancePayerContact InsurancePayerContact { get { return GetRelatedObject<InsurancePayerContact>("InsurancePayerContactUid"); } set { SetRelatedObject("InsurancePayerContactUid", value); } }
        public Guid InsurancePayerContactUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid InsurancePlanUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid RelEmployerInsurancePlanUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public InsurancePlan InsurancePlan { get { return GetRelatedObject<InsurancePlan>("InsurancePlanUid"); } set { SetRelatedObject("InsurancePlanUid", value); } }
    }

    public class RelEmployerInsurancePlanFactory : ObjectFactory<RelEmployerInsurancePlan>
    {
        public RelEmployerInsurancePlanFactory(ObjectContext context) : base(context) { }
    }
}
