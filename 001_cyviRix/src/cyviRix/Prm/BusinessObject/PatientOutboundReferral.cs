/*
 * Maps an outbound referral row that exposes only its Guid key and a constant entity name; no
 * factory is declared.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class PatientOutboundReferral : EntityObject
    {
        public Guid PatientOutboundReferralUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public const string CurrentEntityName = "PatientOutboundReferral";
    }
}
