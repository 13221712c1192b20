/*
 * Plain data carrier for one physical-exam finding. It has auto-properties only and no link to a
 * row or context, so values are copied in and nothing is saved or checked here. Names, display
 * orders and bilaterality flags are held for the description, symptom, system and parent system
 * levels, along with the template name and the related bullet Uid.
 */
using System;

namespace cyviRix.Prm.BusinessObject
{
    /// <summary>
    /// One physical-exam finding as the note templates use it, filled from a CPP description, a
    /// find view row or a visit row (PeMapper).
    /// </summary>
    public class PrmPE
    {
        /// <summary>
        /// The Null suffix marks nullable values. Null means the source gave no value, which
        /// differs from 0 or false.
        /// </summary>
        public int? BilateralityValueNull { get; set; }
        public bool CountAsBullet { get; set; }
        public bool? FollowUpFlagNull { get; set; }
        public bool LifeLong { get; set; }
        public bool NormalFlag { get; set; }
        public string Notes { get; set; }
        public string PEDescriptionName { get; set; }
        public Guid PEDescriptionUid { get; set; }
        public int? PEDescriptionDisplayOrderNull { get; set; }
        public bool PEParentSystemAllowsBilaterality { get; set; }
        public int? PEParentSystemDisplayOrderNull { get; set; }
        public string PEParentSystemName { get; set; }
        public bool PESymptomAllowsBilaterality { get; set; }
        public int? PESymptomDisplayOrderNull { get; set; }
        public string PESymptomName { get; set; }
        public bool PESystemAllowsBilaterality { get; set; }
        public short? PESystemColorIDNull { get; set; }
        public int? PESystemDisplayOrderNull { get; set; }
        public string PESystemName { get; set; }
        public string PETemplateName { get; set; }
        public Guid RelEMKeyComponentBulletUid { get; set; }
    }
}
