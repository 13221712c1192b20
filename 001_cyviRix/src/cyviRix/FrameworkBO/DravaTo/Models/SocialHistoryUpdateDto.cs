using Newtonsoft.Json;
using System;

using cyviRix.FrameworkBO.InteliChart.Messages;
using cyviRix.FrameworkBO.InteliChart.Models;

namespace cyviRix.FrameworkBO.DravaTo.Models
{
  /// <summary>
  /// A social history model.
  /// </summary>
  public class SocialHistoryUpdateDto
  {
    /// <summary>
    /// The reported date.
    /// </summary>
    [JsonProperty("ReportedDate")]
    public DateTime ReportedDate { get; set; }
    /// <summary>
    /// The activity list.
    /// </summary>
    [JsonProperty("ActivityListString")]
    public string ActivityListString { get; set; }
    /// <summary>
    /// The activity level.
    /// </summary>
    [JsonProperty("ActivityLevel")]
    public string ActivityLevel { get; set; }
    /// <summary>
    /// The exercise frequency.
    /// </summary>
    [JsonProperty("ExerciseFrequency")]
    public string ExerciseFrequency { get; set; }
    /// <summary>
    /// The exercise hours per week.
    /// </summary>
    [JsonProperty("ExerciseHoursPerWeek")]
    public string ExerciseHoursPerWeek { get; set; }
    /// <summary>
    /// A value that states if the person is a health club member or not.
    /// </summary>
    [JsonProperty("IsActivityHealthClubMember")]
    public bool IsActivityHealthClubMember { get; set; }
    /// <summary>
    /// A value that states if the person uses alcohol or not.
    /// </summary>
    [JsonProperty("IsAlcoholUse")]
    public bool IsAlcoholUse { get; set; }
    /// <summary>
    /// The starting age for alcohol consumption.
    /// </summary>
    [JsonProperty("AlcoholStartAge")]
    public int AlcoholStartAge { get; set; }
    /// <summary>
    /// A value that states if an alcohol problem exists in the family or not.
    /// </summary>
    [JsonProperty("IsAlcoholFamilyProblem")]
    public bool IsAlcoholFamilyProblem { get; set; }
    /// <summary>
    /// The alcohol consumption frequency.
    /// </summary>
    [JsonProperty("AlcoholFrequency")]
    public string AlcoholFrequency { get; set; }
    /// <summary>
    /// The type of alcohol being consumed.
    /// </summary>
    [JsonProperty("AlcoholType")]
    public string AlcoholType { get; set; }
    /// <summary>
    /// The amount of alcohol being consumed per day.
    /// </summary>
    [JsonProperty("AlcoholAmountPerDay")]
    public string AlcoholAmountPerDay { get; set; }
    /// <summary>
    /// The last time alcohol was consumed.
    /// </summary>
    [JsonProperty("AlcoholLastTime")]
    public string AlcoholLastTime { get; set; }
    /// <summary>
    /// The alcohol treatment code.
    /// </summary>
    [JsonProperty("AlcoholTreatmentCode")]
    public object AlcoholTreatmentCode { get; set; }
    /// <summary>
    /// A value that states if the person uses caffeine or not.
    /// </summary>
    [JsonProperty("IsCaffeineUse")]
    public bool IsCaffeineUse { get; set; }
    /// <summary>
    /// The amount of caffeine consumed per day.
    /// </summary>
    [JsonProperty("CaffeineAmountPerDay")]
    public string CaffeineAmountPerDay { get; set; }
    /// <summary>
    /// The type of caffeine consumed.
    /// </summary>
    [JsonProperty("CaffeineType")]
    public string CaffeineType { get; set; }
    /// <summary>
    /// The vendor tobaccho stauts for the meaningful use.
    /// </summary>
    [JsonProperty("VendorTobaccoStatusMeaningfulUse")]
    public string VendorTobaccoStatusMeaningfulUse { get; set; }
    /// <summary>
    /// The smoker status.
    /// </summary>
    [JsonProperty("SmokerStatus")]
    public int SmokerStatus { get; set; }
    /// <summary>
    /// A value that states if the person use tobacco or not.
    /// </summary>
    [JsonProperty("IsTobaccoUse")]
    public bool IsTobaccoUse { get; set; }
    /// <summary>
    /// A value that states if the person ever used tobacco or not.
    /// </summary>
    [JsonProperty("IsTobaccoUseEver")]
    public bool IsTobaccoUseEver { get; set; }
    /// <summary>
    /// The amount of tobacco used per day.
    /// </summary>
    [JsonProperty("TobaccoAmountPerDay")]
    public string TobaccoAmountPerDay { get; set; }
    /// <summary>
    /// The type of tobacco used.
    /// </summary>
    [JsonProperty("TobaccoType")]
    public string TobaccoType { get; set; }
    /// <summary>
    /// The number of years the person has used tobacco.
    /// </summary>
    [JsonProperty("TobaccoYears")]
    public int TobaccoYears { get; set; }
    /// <summary>
    /// The number of tobacco quit attempts.
    /// </summary>
    [JsonProperty("TobaccoQuitAttempts")]
    public int TobaccoQuitAttempts { get; set; }
    /// <summary>
    /// A value that states if the person wants to stop tobacco use or not.
    /// </summary>
    [JsonProperty("IsTobaccoStop")]
    public bool IsTobaccoStop { get; set; }
    /// <summary>
    /// The smoker status snomed.
    /// </summary>
    [JsonProperty("SmokerStatusSnowmed")]
    public string SmokerStatusSnowmed { get; set; }
    /// <summary>
    /// The tobacco quit date.
    /// </summary>
    [JsonProperty("TobaccoStopDate")]
    public DateTime TobaccoStopDate { get; set; }
    /// <summary>
    /// A value that states if the person's occupation has tobacco passive smoke or not.
    /// </summary>
    [JsonProperty("IsTobaccoPassiveSmoke")]
    public bool IsTobaccoPassiveSmoke { get; set; }
    /// <summary>
    /// The birth place.
    /// </summary>
    [JsonProperty("BirthPlace")]
    public string BirthPlace { get; set; }
    /// <summary>
    /// The number of sons.
    /// </summary>
    [JsonProperty("NumberOfSons")]
    public int NumberOfSons { get; set; }
    /// <summary>
    /// The number of daughters.
    /// </summary>
    [JsonProperty("NumberOfDaughters")]
    public int NumberOfDaughters { get; set; }
    /// <summary>
    /// The number of children.
    /// </summary>
    [JsonProperty("NumberOfChildren")]
    public int NumberOfChildren { get; set; }
    /// <summary>
    /// The person's occupation.
    /// </summary>
    [JsonProperty("Occupation")]
    public string Occupation { get; set; }
    /// <summary>
    /// The person's marital status.
    /// </summary>
    [JsonProperty("MaritalStatus")]
    public string MaritalStatus { get; set; }
    /// <summary>
    /// The person's education level.
    /// </summary>
    [JsonProperty("EducationLevel")]
    public string EducationLevel { get; set; }
    /// <summary>
    /// A value that states if the person is retired or not.
    /// </summary>
    [JsonProperty("IsRetired")]
    public bool IsRetired { get; set; }
    /// <summary>
    /// A value that states if the person went through menopause or not.
    /// </summary>
    [JsonProperty("IsMenopause")]
    public bool IsMenopause { get; set; }
    /// <summary>
    /// A value that states if the person has a CO home alarm or not.
    /// </summary>
    [JsonProperty("IsHomeAlarmCO")]
    public bool IsHomeAlarmCO { get; set; }
    /// <summary>
    /// A value that states if the perons has a smoke home alarm or not.
    /// </summary>
    [JsonProperty("IsHomeAlarmSmoke")]
    public bool IsHomeAlarmSmoke { get; set; }
    /// <summary>
    /// The source special category.
    /// </summary>
    [JsonProperty("SourceSpecialCategory")]
    public object SourceSpecialCategory { get; set; }
    /// <summary>
    /// The source special type.
    /// </summary>
    [JsonProperty("SourceSpecialType")]
    public object SourceSpecialType { get; set; }
    /// <summary>
    /// The special value.
    /// </summary>
    [JsonProperty("SpecialValue")]
    public object SpecialValue { get; set; }
    /// <summary>
    /// The special frequency.
    /// </summary>
    [JsonProperty("SpecialFrequency")]
    public object SpecialFrequency { get; set; }
    /// <summary>
    /// The special units.
    /// </summary>
    [JsonProperty("SpecialUnits")]
    public object SpecialUnits { get; set; }
    /// <summary>
    /// The change bits.
    /// </summary>
    [JsonProperty("ChangeBits")]
    public int ChangeBits { get; set; }
    /// <summary>
    /// The create date.
    /// </summary>
    [JsonProperty("CreateDate")]
    public DateTime CreateDate { get; set; }
    /// <summary>
    /// The vendor user uid.
    /// </summary>
    [JsonProperty("VendorUserId")]
    public string VendorUserId { get; set; }
    /// <summary>
    /// The vendor person uid.
    /// </summary>
    [JsonProperty("VendorPersonId")]
    public string VendorPersonId { get; set; }
    /// <summary>
    /// The vendor practice uid.
    /// </summary>
    [JsonProperty("VendorPracticeId")]
    public string VendorPracticeId { get; set; }
    /// <summary>
    /// The social history identifier DTO
    /// </summary>
    [JsonProperty("SocialHistoryId")]
    public SocialHistoryId SocialHistoryId { get; set; } = new SocialHistoryId();
  }

  /// <summary>
  /// An Intellichart Id registry.
  /// </summary>
  public class SocialHistoryId
  {
    /// <summary>
    /// The encrypted value.
    /// </summary>
    [JsonProperty("EncryptedValue")]
    public string EncryptedValue { get; set; }
  }
}
