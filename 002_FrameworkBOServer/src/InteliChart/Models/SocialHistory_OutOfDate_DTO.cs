/*
 * A flat row of one patient's social history. It covers alcohol, tobacco, caffeine, exercise,
 * occupation, education, family counts and birthplace, along with the patient identity and
 * modification data. Implements IHaveAPatient. Most answers are nullable so that an unanswered
 * question stays apart from a negative answer.
 */
using System;
using AppService.Core;
using FrameworkBO.Server.InteliChart.Infrastructure;
using FrameworkBO.Server.InteliChart.Models;
using Newtonsoft.Json;

namespace FrameworkBO.Server.InteliChart.Models
{
    public class SocialHistory_OutOfDate_DTO : IHaveAPatient
    {
        public Guid PersonUid { get; set; }
        public bool PatientInactive { get; set; }
        public string PatientFirstName { get; set; }
        public string PatientLastName { get; set; }
        public string PatientExternalId { get; set; }

        /// <summary>
        /// Non-nullable, so it reads DateTime.MinValue when unset. The modifying user id may be
        /// null.
        /// </summary>
        public DateTime PatientLastModifiedDate { get; set; }
        public Guid? PatientLastModifiedByUid { get; set; }

        /// <summary>
        /// Nullable, so a patient row can exist with no social-history record attached.
        /// </summary>
        public Guid? VendorSocialHistoryId { get; set; }
        public DateTime ReportedDate { get; set; }
        /// <summary>
        /// Each bool? has three states: true, false, or null for not recorded.
        /// </summary>
        public bool? IsAlcoholUse { get; set; }
        public string AlcoholFrequency { get; set; }
        public string VendorTobaccoStatusMeaningfulUse { get; set; }
        public string TobaccoStatusSnomed { get; set; }
        public bool? IsTobaccoUse { get; set; }
        public bool? IsTobaccoUseEver { get; set; }
        /// <summary>
        /// Amounts, years and frequencies are free text, not numbers, so values are not checked
        /// here.
        /// </summary>
        public string TobaccoAmountPerDay { get; set; }
        public string TobaccoYears { get; set; }
        public bool? IsTobaccoStop { get; set; }
        public string Occupation { get; set; }
        public string MaritalStatus { get; set; }
        public bool? IsRetired { get; set; }
        public string EducationLevel { get; set; }
        public Guid? VisitUid { get; set; }
        /// <summary>
        /// ReportedDate and Reviewed are non-nullable and read DateTime.MinValue when missing,
        /// unlike TobaccoEndDate at 718.
        /// </summary>
        public DateTime Reviewed { get; set; }
        public string BirthPlace { get; set; }
        public bool? IsHomeAlarmCO { get; set; }
        /// <summary>
        /// Null means not recorded, and 0 means none.
        /// </summary>
        public int? NumberOfSons { get; set; }
        public int? NumberOfDaughters { get; set; }
        public bool? IsCaffeineUse { get; set; }
        public string CaffeineType { get; set; }
        public string CaffeineAmountPerDay { get; set; }
        public bool? IsActivityHealthClubMember { get; set; }
        public string ExerciseFrequency { get; set; }
        public string ExerciseHoursPerWeek { get; set; }
        public string ActivityLevel { get; set; }
        public string ActivityListString { get; set; }

        public string AlcoholAmountPerDay { get; set; }
        public string AlcoholLastTime { get; set; }
        public string AlcoholType { get; set; }
        /// <summary>
        /// Null when no start age was given.
        /// </summary>
        public int? AlcoholStartAge { get; set; }

        public bool? IsAlcoholFamilyProblem { get; set; }

        public string TobaccoType { get; set; }
        public int? TobaccoQuitAttempts { get; set; }
        public bool? IsTobaccoPassiveSmoke { get; set; }
        public DateTime? TobaccoEndDate { get; set; }
    }
}
