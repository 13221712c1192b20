/*
 * Declares the telehealth appointment workflow: pushing appointments and participants to the
 * telehealth side, and notifying patients and participants by email and SMS. It also composes
 * message text, polls activity, and manages consent and cancellation wording. Sending an
 * appointment or participant returns a CommandResult<string>, while cancelling returns a plain
 * CommandResult. The email senders return a CommandResult<NotificationStatus>, and the SMS senders
 * return a plain CommandResult. The transmission object is supplied separately through
 * SetTransmissionService.
 */
using AppService.Core.Models.PatientConnect;
using AppService.Frameworks.Validation;
using cyviRix.FrameworkBO.Util;
using cyviRix.Framework.Context;
using cyviRix.Framework.CustomAttributes;
using cyviRix.FrameworkBO.Services.Notifications.Models;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using System;

namespace cyviRix.FrameworkBO.Interfaces
{
    /// <summary>
    /// Tagged with WcfDependencyInjection, as is IDralerexTelehealthServiceTransmission.
    /// </summary>
    [WcfDependencyInjection]
    public interface IDralerexTelehealthService
    {
        /// <summary>
        /// Both the send and cancel calls take the appointment Guid; only the send variant carries
        /// a string value in its result.
        /// </summary>
        CommandResult<string> SendTelehealthAppointment(ObjectContext objectContext, Guid sppointmentUid);
        CommandResult SendTelehealthAppointmentCancel(ObjectContext objectContext, Guid sppointmentUid);

        /// <summary>
        /// Participant calls are keyed by the appointment telehealth participant Guid rather than
        /// the appointment Guid, with a separate call for the uninvited case.
        /// </summary>
        CommandResult<string> SendTelehealthAppointmentParticipant(ObjectContext objectContext, Guid appointmentTelehealthParticipantUid);
        CommandResult<string> SendTelehealthAppointmentParticipantUninvited(ObjectContext objectContext, Guid appointmentTelehealthParticipantUid);

        /// <summary>
        /// Returns a bool rather than a CommandResult, so callers learn only success or failure.
        /// </summary>
        bool RefreshClientRegistration(ObjectContext oc);

        /// <summary>
        /// Patient notifications take the appointment Guid (apptUid), and participant notifications
        /// take the participant Guid. The message variants also take free text as messageContent.
        /// </summary>
        CommandResult<NotificationStatus> SendInitialPatientEmail(ObjectContext objectContext, Guid apptUid);
        CommandResult<NotificationStatus> SendApptUpdatePatientEmail(ObjectContext objectContext, Guid apptUid);
        CommandResult<NotificationStatus> SendCancelPatientEmail(ObjectContext objectContext, Guid apptUid);
        /// <summary>
        /// The SMS sends return a plain CommandResult, so unlike the email sends they report no
        /// NotificationStatus.
        /// </summary>
        CommandResult SendApptUpdatePatientSMS(ObjectContext objectContext, Guid apptUid);
        CommandResult SendCancelPatientSMS(ObjectContext objectContext, Guid apptUid);
        CommandResult<NotificationStatus> SendPatientMessageEmail(ObjectContext objectContext, Guid apptUid, string messageContent);
        CommandResult<NotificationStatus> SendParticipantMessageEmail(ObjectContext objectContext, Guid appointmentTelehealthParticipantUid, string messageContent);

        /// <summary>
        /// Initial, updated and uninvited notices for a participant mirror the patient's initial,
        /// update and cancel notices, keyed by the participant Guid.
        /// </summary>
        CommandResult<NotificationStatus> SendInitialParticipantEmail(ObjectContext objectContext, Guid appointmentTelehealthParticipantUid);
        CommandResult<NotificationStatus> SendUpdatedParticipantEmail(ObjectContext objectContext, Guid appointmentTelehealthParticipantUid);
        CommandResult<NotificationStatus> SendUninvitedParticipantEmail(ObjectContext objectContext, Guid appointmentTelehealthParticipantUid);

        CommandResult SendInitialPatientSMS(ObjectContext objectContext, Guid apptUid);
        CommandResult SendPatientMessageSMS(ObjectContext objectContext, Guid apptUid, string messageContent);
        CommandResult SendParticipantMessageSMS(ObjectContext objectContext, Guid appointmentTelehealthParticipantUid, string messageContent);
        CommandResult SendInitialParticipantSMS(ObjectContext objectContext, Guid appointmentTelehealthParticipantUid);
        CommandResult SendUpdatedParticipantSMS(ObjectContext objectContext, Guid appointmentTelehealthParticipantUid);
        CommandResult SendUninvitedParticipantSMS(ObjectContext objectContext, Guid appointmentTelehealthParticipantUid);

        /// <summary>
        /// Join-room notices come in all four combinations of patient or participant with email or
        /// SMS.
        /// </summary>
        CommandResult<NotificationStatus> SendJoinRoomPatientEmail(ObjectContext objectContext, Guid apptUid);
        CommandResult<NotificationStatus> SendJoinRoomParticipantEmail(ObjectContext objectContext, Guid appointmentTelehealthParticipantUid);
        CommandResult SendJoinRoomPatientSMS(ObjectContext objectContext, Guid apptUid);
        CommandResult SendJoinRoomParticipantSMS(ObjectContext objectContext, Guid appointmentTelehealthParticipantUid);

        /// <summary>
        /// The long lastAnchor is the only filter; there is no time range or appointment Guid.
        /// </summary>
        CommandResult<ActivityDto> PollForActivityUpdates(ObjectContext objectContext, long lastAnchor);

        /// <summary>
        /// Consent and cancellation wording are read with just an ObjectContext. They are updated
        /// with a DTO plus the CurrentUserDto making the change, and each update returns the same
        /// DTO type.
        /// </summary>
        CommandResult<PatientConnectConfigurationConsentDto> GetConfiguredConsentLanguage(ObjectContext objectContext);
        CommandResult<PatientConnectConfigurationConsentDto> UpdateConfiguredConsentLanguage(ObjectContext objectContext, PatientConnectConfigurationConsentDto configConsentDto, CurrentUserDto currentUser);
        CommandResult<PatientConnectConfigurationCancellationDto> GetConfiguredCancellationLanguage(ObjectContext objectContext);
        CommandResult<PatientConnectConfigurationCancellationDto> UpdateConfiguredCancellationLanguage(ObjectContext objectContext, PatientConnectConfigurationCancellationDto configCancellationDto, CurrentUserDto currentUser);

        /// <summary>
        /// Content builders take a loaded Appointment rather than a Guid and return the text as a
        /// string, so wording can be produced without sending anything.
        /// </summary>
        string GenerateInitialPatientEmailContent(ObjectContext oc, Appointment appt);
        string GenerateMessageEmailContent(ObjectContext oc, Appointment appt, string messageContent);
        string GenerateMessageParticipantEmailContent(ObjectContext oc, Appointment appt, string messageContent);
        string GeneratePatientJoinRoomEmailContent(ObjectContext oc, Appointment appt);

        /// <summary>
        /// The SMS text builders cover the same four cases as the email builders: initial, patient
        /// message, participant message and join room.
        /// </summary>
        string GenerateInitialPatientSMSContent(ObjectContext oc, Appointment appt);
        string GenerateMessageSMSContent(ObjectContext oc, Appointment appt, string messageContent);
        string GenerateMessageParticipantSMSContent(ObjectContext oc, Appointment appt, string messageContent);
        string GenerateJoinRoomPatientSMSContent(ObjectContext oc, Appointment appt);

        /// <summary>
        /// Turns a Person into the phone number to text, since the transmission SendSMS takes the
        /// number as a plain string.
        /// </summary>
        string GetPersonToPhoneNumber(Person person);

        /// <summary>
        /// Lets the caller set the IDralerexTelehealthServiceTransmission after the service exists;
        /// the interface declares no getter for it.
        /// </summary>
        void SetTransmissionService(IDralerexTelehealthServiceTransmission transmissionService);
    }
}
