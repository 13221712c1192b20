using Newtonsoft.Json;
using System;

using cyviRix.FrameworkBO.InteliChart.Messages;
using cyviRix.FrameworkBO.InteliChart.Models;

namespace cyviRix.FrameworkBO.DravaTo.Models
{
  /// <summary>
  /// A family history model.
  /// </summary>
  public class FamilyHistoryUpdateDto
  {
    /// <summary>
    /// The family history identifier.
    /// </summary>
    [JsonProperty("FamilyHistoryId")]
    public FamilyHistoryId FamilyHistoryId { get; set; }
    /// <summary>
    /// The member name.
    /// </summary>
    [JsonProperty("MemberName")]
    public string MemberName { get; set; }
    /// <summary>
    /// The source relationship.
    /// </summary>
    [JsonProperty("SourceRelationship")]
    public string SourceRelationship { get; set; }
    /// <summary>
    /// A value stating if the in family relationship is biological or not.
    /// </summary>
    [JsonProperty("IsBiologicalRelationship")]
    public bool IsBiologicalRelationship { get; set; }
    /// <summary>
    /// The source condition.
    /// </summary>
    [JsonProperty("SourceCondition")]
    public string SourceCondition { get; set; }
    /// <summary>
    /// The age at which the condition began.
    /// </summary>
    [JsonProperty("OnsetAge")]
    public int OnsetAge { get; set; }
    /// <summary>
    /// A value stating if the condition is the cause of the death or not.
    /// </summary>
    [JsonProperty("IsCauseOfDeath")]
    public bool IsCauseOfDeath { get; set; }
    /// <summary>
    /// The reported date.
    /// </summary>
    [JsonProperty("ReportedDate")]
    public DateTime ReportedDate { get; set; }
    /// <summary>
    /// The snomed relationship.
    /// </summary>
    [JsonProperty("SNOMEDRelationship")]
    public string SNOMEDRelationship { get; set; }
    /// <summary>
    /// The snomed condition.
    /// </summary>
    [JsonProperty("SNOMEDCondition")]
    public string SNOMEDCondition { get; set; }
    /// <summary>
    /// The problem status type.
    /// </summary>
    [JsonProperty("ProblemStatusType")]
    public ProblemStatusType ProblemStatusType { get; set; }
    /// <summary>
    /// The create date.
    /// </summary>
    [JsonProperty("CreateDate")]
    public DateTime CreateDate { get; set; }
    /// <summary>
    /// The vendor user identifier.
    /// </summary>
    [JsonProperty("VendorUserId")]
    public string VendorUserId { get; set; }
    /// <summary>
    /// The vendor person identifier.
    /// </summary>
    [JsonProperty("VendorPersonId")]
    public string VendorPersonId { get; set; }
    /// <summary>
    /// The vendor practice identifier.
    /// </summary>
    [JsonProperty("VendorPracticeId")]
    public string VendorPracticeId { get; set; }

  }

  /// <summary>
  /// A family history identifier DTO.
  /// </summary>
  public class FamilyHistoryId
  {
    /// <summary>
    /// The encrypted value.
    /// </summary>
    [JsonProperty("EncryptedValue")]
    public string EncryptedValue { get; set; }
  }

  /// <summary>
  /// A problem status type.
  /// </summary>
  public class ProblemStatusType
  {
    /// <summary>
    /// The identifier.
    /// </summary>
    [JsonProperty("Id")]
    public int? Id { get; set; }
    /// <summary>
    /// The description.
    /// </summary>
    [JsonProperty("Description")]
    public string Description { get; set; }
  }
}
