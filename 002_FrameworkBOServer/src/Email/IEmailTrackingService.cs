/*
 * Returns the EmailTrackingCallbackDefinition belonging to the email tracking record identified by
 * the given Guid.
 */
using AppService.Frameworks.Validation;
using cyviRix.FrameworkBO.Services.Email.Models;
using cyviRix.FrameworkBO.Services.Email;
using FrameworkBO.Server.Email.Providers.SendGrid.Models.Responses;

using Neo.Core;
using System;

namespace FrameworkBO.Server.Email
{
    public interface IEmailTrackingService
    {
        /// <summary>
        /// get the listener notification
        /// </summary>
        EmailTrackingCallbackDefinition GetListenerNotification(Guid emailTrackingUid);
    }
}
