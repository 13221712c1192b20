/*
 * Handles a polled intake event for an appointment. It validates the event, maps the event type to
 * an appointment status, applies that status through IAppointmentStatusUpdateService, and records
 * the outcome on the PayloadContext. Update returns true only when validation and the status
 * update both succeed. Otherwise it writes the error to the IC message log, forces a resend of the
 * appointment save payload, and returns false. Only the PatientComplete event type is mapped, to
 * the checked-in status; every other type fails.
 */
using System;
using System.Net.Http;
using AppService.Frameworks.Validation;
using FluentValidation;
using FrameworkBO.Server.InteliChart.Extensions;
using FrameworkBO.Server.InteliChart.Interfaces;
using FrameworkBO.Server.InteliChart.Models;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.Util.ValidatorUtils;
using Neo.Core;

namespace FrameworkBO.Server.InteliChart.PatientInteraction
{
    public class PatientIntakeEventUpdate : IPatientIntakeEventUpdate
    {
        private readonly IAppointmentStatusUpdateService _appointmentStatusUpdateService;
        private readonly IcPollIntakeEventValidator _pollIntakeEventValidator;
        private readonly IAppServerDbContext _dbContextProvider;
        private readonly IForceResendOfSavePayload _forceResendOfSavePayload;
        private readonly IInteliChartIcMessageLogger _dravaToIcMessageLogger;

        public PatientIntakeEventUpdate(IAppointmentStatusUpdateService appointmentStatusUpdateService,
            IAppServerDbContext dbContextProvider,
            IcPollIntakeEventValidator pollIntakeEventValidator,
            IForceResendOfSavePayload forceResendOfSavePayload,
            IInteliChartIcMessageLogger dravaToIcMessageLogger)
        {
            _pollIntakeEventValidator = pollIntakeEventValidator;
            _dbContextProvider = dbContextProvider;
            _appointmentStatusUpdateService = appointmentStatusUpdateService;
            _forceResendOfSavePayload = forceResendOfSavePayload;
            _dravaToIcMessageLogger = dravaToIcMessageLogger;
        }
        
        public bool Update(ObjectContext objectContext, PayloadContext payloadContext, IcPollIntakeEventDto updateDto)
        {
            var updateValidationResult = Validate(updateDto);
            // The uid comes from the AddId call in Validate. An unparseable VendorAppointmentId
            // leaves Guid.Empty there, so logging and resend still run with an empty id.
            var appointmentUid = updateValidationResult.GetUpdatedId(VendorUpdateIdType.AppointmentId) ?? Guid.Empty;

            string commandResultErrorMessage;

            if (updateValidationResult.IsSuccess)
            {
                
                // ApplyUpdate records the payload identifier itself for both success and failure,
                // so nothing is added in this branch.
                var result = ApplyUpdate(payloadContext, updateDto, objectContext, appointmentUid);

                if (result.IsSuccess)
                {
                    return true;
                }
                
                

                commandResultErrorMessage = $"Received IntakeEvent Cannot Be Processed {result.GetValidationResultErrorMessages()}";
            }
            else
            {
                // On validation failure the validation result itself is recorded, carrying its
                // message and the parsed appointment id.
                payloadContext.AddPayloadUpdateIdentifier(updateValidationResult, PollingDetailsUpdateType.Appointment);
                
                
                
                commandResultErrorMessage = $"Received IntakeEvent Cannot Be Processed {updateValidationResult.ResultMessage}";
            }
            
            _dravaToIcMessageLogger.WritePatientIntakeUpdateErrorToIcMessageLog(payloadContext, updateDto, appointmentUid,
                commandResultErrorMessage);
            
            // The resend request is made for every failure, validation or update alike, even when
            // appointmentUid is Guid.Empty.
            _forceResendOfSavePayload.ForceResend("SaveAppointment", "Appointment", appointmentUid);

            return false;
        }

        private CommandResult ApplyUpdate(PayloadContext payloadContext, IcPollIntakeEventDto updateDto, ObjectContext objectContext, Guid appointmentUid)
        {
            var result = ApplyMatchedAppointmentStatusToAppointment(objectContext, updateDto);
            if (result.IsSuccess)
            {
                
                // A new success result is built that carries only the appointment id, not the
                // validation result from Update.
                var updateValidationResult = new UpdateValidationResult(false) {IsSuccess = true};
                        updateValidationResult.AddId(VendorUpdateIdType.AppointmentId, appointmentUid);
                        payloadContext.AddPayloadUpdateIdentifier(updateValidationResult, PollingDetailsUpdateType.Appointment);
                return result;
                
            }
            
            // The failure result carries the update's error messages, so the payload records why
            // the status could not be applied.
            var failedValidationResult = new UpdateValidationResult(false)
            {
                IsSuccess = false,
                ResultMessage = result.GetValidationResultErrorMessages()
            };
            failedValidationResult.AddId(VendorUpdateIdType.AppointmentId, appointmentUid);
            
            payloadContext.AddPayloadUpdateIdentifier(failedValidationResult, PollingDetailsUpdateType.Appointment);
            return result;
        }

        public CommandResult ApplyMatchedAppointmentStatusToAppointment(ObjectContext objectContext, IcPollIntakeEventDto updateDto)
        {
            // Guid.Empty marks an event type that has no matching status.
            var appointmentStatusUid = MatchIntakeEventTypeToAppointmentStatus(updateDto.IntakeEventTypeId);
            if (appointmentStatusUid == Guid.Empty)
            {
                return CommandResult.Failure($"VendorAppointmentId {updateDto.IntakeEventTypeId} is not supported.");
            }
            // The status uid is passed as a string; AppointmentStatusUpdateService parses it back
            // into a Guid.
            var result = _appointmentStatusUpdateService.Update(objectContext,
                new IcAppointmentStatusUpdateDto
                {
                    VendorAppointmentStatusId = appointmentStatusUid.ToString(),
                    VendorAppointmentId = updateDto.VendorAppointmentId,
                    OccurredOn = updateDto.OccurredOn
                });
            
            return result;
        }

        private Guid MatchIntakeEventTypeToAppointmentStatus(IcAppointmentIntakeEventType intakeEventType)
        {
            // PatientComplete is the only type mapped; it becomes the checked-in status.
            if (intakeEventType == IcAppointmentIntakeEventType.PatientComplete)
            {
                
                return cyviRix.Prm.BusinessObject.SystemGuid.CheckedInAppointmentStatusUid;
            }
            return Guid.Empty;
        }

        private UpdateValidationResult Validate(IcPollIntakeEventDto updateDto)
        {
            
            UpdateValidationResult updateValidationResult;
            
            // Validation and id parsing run independently, so the parsed id is attached whether or
            // not the DTO is valid.
            var validationResult = _pollIntakeEventValidator.Validate(updateDto);
            var parseResult = Guid.TryParse(updateDto.VendorAppointmentId, out var appointmentUid);
            if (validationResult.IsValid)
            {
                
                updateValidationResult = new UpdateValidationResult(true);
            }
            else
            {
                var resultMessage = $"Received IntakeEvent Cannot Be Processed {validationResult.AsErrorMessage()}";
                updateValidationResult = new UpdateValidationResult(false, resultMessage);
            }
            
            updateValidationResult.AddId(VendorUpdateIdType.AppointmentId, appointmentUid);
            
            return updateValidationResult;
        }

        
    }
}
