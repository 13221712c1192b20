/*
 * Encounter payload. Dates are strings, and the primary diagnosis and procedure are kept as code
 * and description.
 */
namespace FrameworkBO.Server.InteliChart.Models
{
    public class SaveEncounterDto : VendorIdBase
    {
        public string VendorPersonId;
        public string VendorPracticeId;
        public string VendorProviderId;
        public string VendorEncounterId;
        public string VendorLocationId;
        public string EncounterStartDate;
        public string EncounterEndDate;
        public string FreeTextAssessment;
        public string FreeTextChiefComplaint;
        public string PrimaryDxDescriptionFromClaim;
        public string PrimaryDxCode;
        public string PrimaryPxDescriptionFromClaim;
        public string PrimaryPxCode;
        /// <summary>
        /// Nullable, so an absent sequence stays null rather than becoming 0.
        /// </summary>
        public int? PxSubmitSequence;
        public int? RelatedDocumentsCount; // nullable

        public int? PlaceOfServiceId; // nullable
        public string PlaceOfServiceName;
        public string AssessmentCode; // nullable

        /// <summary>
        /// Not nullable, so it is sent as 0 when not set.
        /// </summary>
        public int EncounterType;
        public string VendorModifyUserId;
        public string VendorModifyDate;
    }
}
