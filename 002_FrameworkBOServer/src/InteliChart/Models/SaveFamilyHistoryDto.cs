/*
 * Family history entry. The relationship and condition are each given as source text and as a
 * SNOMED code.
 */
namespace FrameworkBO.Server.InteliChart.Models
{
    public class SaveFamilyHistoryDto : VendorIdBase
    {
        public string VendorPersonId;
        public string VendorPracticeId;
        public string VendorFamilyHistoryId;
        public string MemberName;
        public string SourceRelationship;
        public string SourceCondition;
        /// <summary>
        /// Nullable, so an unknown onset age is null rather than 0; the other nullable flags follow
        /// the same rule.
        /// </summary>
        public int? OnsetAge; // nullable
        public bool? IsCauseOfDeath;  // nullable 
        public string ReportedDate;
        public string SNOMEDRelationship;
        public string SNOMEDCondition;
        public string SNOMEDProblemStatusTypeCtCode;
        public string VendorModifyUserId;
        public string VendorModifyDate;
        public bool? IsDisplayed; // nullable
        public string VendorEncounterId;
        public bool? IsBiologicalRelationship; // nullable
    }
}
