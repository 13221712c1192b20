using Newtonsoft.Json;
using System;

using cyviRix.FrameworkBO.InteliChart.Messages;
using cyviRix.FrameworkBO.InteliChart.Models;

namespace cyviRix.FrameworkBO.DravaTo.Models
{
  /// <summary>
  /// A medical history model.
  /// </summary>
  public class MedicalHistoryUpdateDto
  {
    /// <summary>
    /// The medical history identifier.
    /// </summary>
    [JsonProperty("MedicalHistoryId")]
    public MedicalHistoryId MedicalHistoryId { get; set; }
    /// <summary>
    /// The reported date.
    /// </summary>
    [JsonProperty("ReportedDate")]
    public DateTime ReportedDate { get; set; }
    /// <summary>
    /// The physical exam date.
    /// </summary>
    [JsonProperty("PhysicalExamDate")]
    public DateTime PhysicalExamDate { get; set; }
    /// <summary>
    /// The diagnostic date.
    /// </summary>
    [JsonProperty("DiagnosisDate")]
    public DateTime DiagnosisDate { get; set; }
    /// <summary>
    /// The source medical system.
    /// </summary>
    [JsonProperty("SourclanleRialSystem")]
    public string SourclanleRialSystem { get; set; }
    /// <summary>
    /// The source disease.
    /// </summary>
    [JsonProperty("SourceDisease")]
    public string SourceDisease { get; set; }
    /// <summary>
    /// The source procedure.
    /// </summary>
    [JsonProperty("SourceProcedure")]
    public string SourceProcedure { get; set; }
    /// <summary>
    /// The hospital name.
    /// </summary>
    [JsonProperty("HospitalName")]
    public string HospitalName { get; set; }
    /// <summary>
    /// The snomed number.
    /// </summary>
    [JsonProperty("SNOMEDNumber")]
    public string SNOMEDNumber { get; set; }
    /// <summary>
    /// The create date.
    /// </summary>
    [JsonProperty("CreateDate")]
    public DateTime CreateDate { get; set; }
    /// <summary>
    /// The vendor value.
    /// </summary>
    [JsonProperty("VendorValue")]
    public object VendorValue { get; set; }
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
  }

  /// <summary>
  /// A medical history identifier DTO.
  /// </summary>
  public class MedicalHistoryId
  {
    /// <summary>
    /// The encrypted value.
    /// </summary>
    [JsonProperty("EncryptedValue")]
    public string EncryptedValue { get; set; }
  }
}
