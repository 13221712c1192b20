using cyviRix.FrameworkBO.Messages;
using cyviRix.FrameworkBO.InteliChart.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace cyviRix.FrameworkBO.DravaTo.Models
{
  /// <summary>
  /// Recipients resolved for a portal message: the routing type, provider and service site routing,
  /// the routing id and the explicit user or group recipients.
  /// </summary>
  public class IcMessageRecipients
  {
    /// <summary>
    /// Gets or sets the routing type
    /// </summary>
    public IcMessageRoutingByTypeEnum RoutingByType { get; set; }

    /// <summary>
    /// Gets or sets provider routing details
    /// </summary>
    public RouteByIdentifier Provider { get; set; } = new RouteByIdentifier();

    /// <summary>
    /// Gets or sets facility routing details
    /// </summary>
    public RouteByIdentifier ServiceSite { get; set; } = new RouteByIdentifier();

    /// <summary>
    /// Gets or sets the message routing identifier.
    /// </summary>
    public Guid MessageRoutingId { get; set; }

    /// <summary>
    /// Starts as an empty list, so ToString and AddRecipients can call Any without a null check
    /// unless a caller assigns null.
    /// </summary>
    public IList<RouteByUsersAndGroupsDto> Recipients { get; set; } = new List<RouteByUsersAndGroupsDto>();

    /// <summary>
    /// Builds a single-line summary for logging, with header fields first and then each recipient.
    /// </summary>
    public override string ToString()
    {
      var recipients = $"RoutingByType {RoutingByType} ";
      recipients += $"Provider: {Provider} ";
      recipients += $"ServiceSite: {ServiceSite} ";
      recipients += $"MessageRoutingId: {MessageRoutingId}";

      var stringOutput = new StringBuilder(recipients);
      AddRecipients(stringOutput);

      return stringOutput.ToString();
    }

    /// <summary>
    /// Appends each recipient with its zero-based position, for example " Recipient[0]: ...", or "
    /// No Recipients" when the list is empty.
    /// </summary>
    private void AddRecipients(StringBuilder recipients)
    {
      if (Recipients.Any())
      {
        var recipientIndex = 0;
        foreach (var item in Recipients) {
          var outputRecipients = $" Recipient[{recipientIndex}]: {item}";
          recipients.Append(outputRecipients);
          recipientIndex++;
        }
      }
      else {
        recipients.Append(" No Recipients");
      }
    }
  }
}
