/*
 * Composite key of a patient referral and its provider relationship.
 */
using System;

namespace AppService.Core.Models.FND.DPN
{
    public class PatientReferralKey
    {
        public Guid PatientProviderRelationshipUid { get; set; }
        public Guid PatientReferralUid { get; set; }
    }
}
