/*
 * Maps a clinical referral row that exposes only its Guid key; no factory is declared for it.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class PatientClinicalReferral : EntityObject
    {
        public Guid PatientClinicalReferralUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
    }
}
