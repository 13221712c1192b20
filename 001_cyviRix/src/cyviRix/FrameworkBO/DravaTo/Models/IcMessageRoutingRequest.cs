using cyviRix.FrameworkBO.Messages;
using System;

using cyviRix.FrameworkBO.InteliChart.Messages;
using cyviRix.FrameworkBO.InteliChart.Models;

namespace cyviRix.FrameworkBO.DravaTo.Models
{
  /// <summary>
  /// Input for resolving message routing for a patient and message subtype. Provider, service site
  /// and calendar are optional.
  /// </summary>
  public class IcMessageRoutingRequest
  {
    /// <summary>
    /// Gets or sets the patient uid
    /// </summary>
    public Guid PatientId { get; set; }

    /// <summary>
    /// Gets or sets the message subtype uid
    /// </summary>
    public Guid MessageSubTypeId { get; set; }

    /// <summary>
    /// Gets or sets the provider identifier
    /// </summary>
    public Guid? ProviderId { get; set; }

    /// <summary>
    /// Gets or sets the service site identifier
    /// </summary>
    public Guid? ServiceSiteId { get; set; }

    /// <summary>
    /// Gets or sets the patients prefered exam office uid.
    /// </summary>
    public Guid? CalendarId { get; set; }
  }
}
