/*
 * Joins an HL7 partner to an insurance plan. Besides the two Guids it links, each row carries its
 * own Guid key.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class RelHL7PartnerInsurancePlan : EntityObject
    {
        public Guid RelHL7PartnerInsurancePlanUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid HL7PartnerUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid InsurancePlanUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
    }
}
