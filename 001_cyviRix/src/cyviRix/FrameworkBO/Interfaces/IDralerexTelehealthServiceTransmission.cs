/*
 * Declares the outbound telehealth operations: sending email to a person, and pushing
 * appointments, cancellations and participants. It also sends SMS to a phone number, refreshes
 * client registration, and collects usage records for a list of category strings.
 */
using AppService.Frameworks.Validation;
using cyviRix.FrameworkBO.Util;
using cyviRix.Framework.CustomAttributes;
using cyviRix.FrameworkBO.Services.Notifications.Models;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using System;
using System.Collections.Generic;

namespace cyviRix.FrameworkBO.Interfaces
{
    [WcfDependencyInjection]
    public interface IDralerexTelehealthServiceTransmission
    {
        /// <summary>
        /// Unlike the other members, it takes no ObjectContext, only the person's Guid, a subject
        /// and the body content.
        /// </summary>
        CommandResult<NotificationStatus> SendEmail(Guid personUid, string subject, string content);

        CommandResult<string> SendTelehealthAppointment(ObjectContext objectContext, Guid appointmentUid);
        CommandResult SendTelehealthAppointmentCancel(ObjectContext objectContext, Guid appointmentUid);        

        /// <summary>
        /// Takes the destination number as a plain string, so the caller has to resolve it first,
        /// for example with IDralerexTelehealthService.GetPersonToPhoneNumber.
        /// </summary>
        CommandResult SendSMS(ObjectContext objectContext, string toPhoneNumber, string content);

        CommandResult<string> SendTelehealthAppointmentParticipant(ObjectContext objectContext, Guid appointmentTelehealthParticipantUid);
        CommandResult<string> SendTelehealthAppointmentParticipantUninvited(ObjectContext objectContext, Guid appointmentTelehealthParticipantUid);

        bool RefreshClientRegistration(ObjectContext objectContext);

        CommandResult<UsageResourceRecordsDto> CollectUsage(ObjectContext objectContext, List<string> categories);
    }
}
