using System;

namespace cyviRix.FrameworkBO.InteliChart.Models;

/// <summary>
/// This is the message authentication Portal for Person and User.
/// </summary>
public class IcPortalMessageSendAuthenticationRequest
{
    /// <summary>
    /// Both ids are sent together so that user and patient can be checked in one call.
    /// </summary>
    public Guid  PersonId { get; set; }

    public Guid UserId { get; set; }
}
