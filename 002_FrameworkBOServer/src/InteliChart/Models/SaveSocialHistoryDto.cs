/*
 * Social history payload. It holds alcohol, tobacco, caffeine, exercise and household details.
 * Yes/no answers and whole-number counts are nullable, so a missing answer stays null rather than
 * false or 0. Amounts and frequencies are free text.
 */
namespace FrameworkBO.Server.InteliChart.Models
{
    public class SaveSocialHistoryDto : VendorIdBase
    {
        public string VendorPersonId;
        public string VendorPracticeId;
        public string VendorSocialHistoryId;
        public string ReportedDate;
        public string VendorEncounterId;
        public string VendorModifyUserId;
        public string VendorModifyDate;
        /// <summary>
        /// Alcohol answers are spread across this field and the AlcoholAmountPerDay to
        /// IsAlcoholFamilyProblem group further down.
        /// </summary>
        public bool? IsAlcoholUse;  // nullable
        public string AlcoholFrequency;
        /// <summary>
        /// Tobacco status is given both as vendor text and as a SNOMED code. Other tobacco answers
        /// continue further down.
        /// </summary>
        public string VendorTobaccoStatusMeaningfulUse;
        public string TobaccoStatusSnomed;
        public bool? IsTobaccoUse;  // nullable
        public bool? IsTobaccoUseEver;  // nullable
        public string TobaccoAmountPerDay;
        public int? TobaccoYears; // nullable
        public bool? IsTobaccoStop; // nullable
        public string Occupation;
        public string MaritalStatus;
        public bool? IsRetired;  // nullable
        public string EducationLevel;
        public string BirthPlace;
        public bool? IsHomeAlarmCO; // nullable
        /// <summary>
        /// Counts are int? so an unanswered question is null, not 0.
        /// </summary>
        public int? NumberOfSons; // nullable
        public int? NumberOfDaughters; // nullable
        /// <summary>
        /// Caffeine answers: a nullable use flag plus text type and daily amount.
        /// </summary>
        public bool? IsCaffeineUse; // nullable
        public string CaffeineType;
        public string CaffeineAmountPerDay;
        /// <summary>
        /// Exercise and activity answers; hours and frequency are strings.
        /// </summary>
        public bool? IsActivityHealthClubMember; // nullable
        public string ExerciseFrequency;
        public string ExerciseHoursPerWeek;
        public string ActivityLevel;
        public string ActivityListString;
        public string AlcoholAmountPerDay;
        public string AlcoholLastTime;
        public string AlcoholType;
        public int? AlcoholStartAge; // nullable
        public bool? IsAlcoholFamilyProblem; // nullable
        public string TobaccoType;
        public int? TobaccoQuitAttempts; // nullable
        public bool? IsTobaccoPassiveSmoke; // nullable
        public string TobaccoEndDate;
    }
}
