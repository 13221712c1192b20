/*
 * Validates an incoming appointment status update, applies it through the appointment status
 * update service and records the outcome on the payload context. If anything fails, it logs the
 * error and forces a resend of the "SaveAppointment" payload for that appointment. Update calls
 * Validate first. Validate parses VendorAppointmentId into a Guid and attaches it to its result,
 * and Update reads that Guid back. When validation passes, ApplyUpdate runs the service, saves the
 * object context on success and records a success or failure identifier itself. When validation
 * fails, Update records the validation result directly.
 */
using AppService.Frameworks.Validation;
using FluentValidation.Results;
using FrameworkBO.Server.InteliChart.Extensions;
using FrameworkBO.Server.InteliChart.Interfaces;
using FrameworkBO.Server.InteliChart.Models;
using cyviRix.FrameworkBO.InteliChart.Models;
using cyviRix.FrameworkBO.Util.ValidatorUtils;
using Neo.Core;
using System;

namespace FrameworkBO.Server.InteliChart.PatientInteraction
{
    public class AppointmentStatusUpdate : IAppointmentStatusUpdate
    {
        private readonly IAppointmentStatusUpdateService _appointmentStatusUpdateService;
        private readonly IcPollAppointmentStatusUpdateValidator _pollAppointmentStatusUpdateValidator;
        private readonly IForceResendOfSavePayload _forceResendOfSavePayload;
        private readonly Interfaces.IInteliChartIcMessageLogger _inteliChartIcMessageLogger;

        public AppointmentStatusUpdate(IcPollAppointmentStatusUpdateValidator pollAppointmentStatusUpdateValidator, 
            IAppointmentStatusUpdateService appointmentStatusUpdateService, 
            IForceResendOfSavePayload forceResendOfSavePayload, 
            Interfaces.IInteliChartIcMessageLogger inteliChartIcMessageLogger)
        {
            _pollAppointmentStatusUpdateValidator = pollAppointmentStatusUpdateValidator;
            _appointmentStatusUpdateService = appointmentStatusUpdateService;
            _forceResendOfSavePayload = forceResendOfSavePayload;
            _inteliChartIcMessageLogger = inteliChartIcMessageLogger;
        }

        /// <summary>
        /// Returns true only when validation and the service update both succeed. Both failure
        /// paths fall through to logging and a forced resend, then return false.
        /// </summary>
        public bool Update(ObjectContext objectContext, PayloadContext payloadContext, IcAppointmentStatusUpdateDto updateDto)
        {
            string errorMessage;
            var updateValidationResult = Validate(updateDto);
            
            // If the result carries no appointment id, the value falls back to Guid.Empty.
            // Validate always adds one, but that id is itself Guid.Empty when VendorAppointmentId
            // does not parse.
            var appointmentUid = updateValidationResult.GetUpdatedId(VendorUpdateIdType.AppointmentId) ?? Guid.Empty;
            if (updateValidationResult.IsSuccess)
            {
                var result = ApplyUpdate(payloadContext, updateDto, objectContext, appointmentUid);
                if (result.IsSuccess)
                {
                    return true;
                }
                errorMessage = "Received AppointmentStatus Cannot Be Processed " + result.GetValidationResultErrorMessages();
            }
            else
            {
                // The identifier is recorded here only for validation failures, because
                // ApplyUpdate has already recorded one on the apply-failure path.
                payloadContext.AddPayloadUpdateIdentifier(updateValidationResult, PollingDetailsUpdateType.Appointment);
                errorMessage = "Received AppointmentStatus Cannot Be Processed " + updateValidationResult.ResultMessage;
            }

            _inteliChartIcMessageLogger.WritePatientIntakeUpdateErrorToIcMessageLog(payloadContext, updateDto, appointmentUid, errorMessage);
            // The resend is keyed by appointmentUid, so an unparsable vendor id leads to a resend
            // request for Guid.Empty.
            _forceResendOfSavePayload.ForceResend("SaveAppointment", "Appointment", appointmentUid);
            return false;
        }

        /// <summary>
        /// Saves changes only when the service reports success. In both outcomes it records an
        /// Appointment update identifier carrying appointmentUid, and it returns the service result
        /// so Update can build its error text.
        /// </summary>
        private CommandResult ApplyUpdate(PayloadContext payloadContext, IcAppointmentStatusUpdateDto updateDto, ObjectContext objectContext, Guid appointmentUid)
        {
            var result = _appointmentStatusUpdateService.Update(objectContext, updateDto);
            if (result.IsSuccess)
            {
                objectContext.SaveChanges();
                // IsSuccess is set explicitly in the initializer, so this entry is reported as a
                // success.
                var successValidationResult = new UpdateValidationResult(false, null)
                    { IsSuccess = true };
                successValidationResult.AddId(VendorUpdateIdType.AppointmentId, appointmentUid);
                payloadContext.AddPayloadUpdateIdentifier(successValidationResult, PollingDetailsUpdateType.Appointment);
            }
            else
            {
                var failValidationResult = new UpdateValidationResult(false, null)
                    { IsSuccess = false, ResultMessage = result.GetValidationResultErrorMessages() };
                failValidationResult.AddId(VendorUpdateIdType.AppointmentId, appointmentUid);
                payloadContext.AddPayloadUpdateIdentifier(failValidationResult, PollingDetailsUpdateType.Appointment);
            }
            return result;
        }

        private UpdateValidationResult Validate(IcAppointmentStatusUpdateDto updateDto)
        {
            UpdateValidationResult result;

            var validationResult = _pollAppointmentStatusUpdateValidator.Validate(updateDto);
            // The TryParse outcome is discarded. An input such as "abc" leaves appointmentUid as
            // Guid.Empty, and that empty id is still attached below.
            _ = Guid.TryParse(updateDto.VendorAppointmentId, out var appointmentUid);
            if (validationResult.IsValid)
            {
                result = new UpdateValidationResult(true, null);
            }
            else
            {
                var errorMessage = $"Received AppointmentStatus Cannot Be Processed {validationResult.AsErrorMessage()}";
                result = new UpdateValidationResult(false, errorMessage);
            }

            // The id is added whether or not validation passed, so the failure paths in Update can
            // still log against it and resend it.
            result.AddId(VendorUpdateIdType.AppointmentId, appointmentUid);
            return result;
        }
    }
}
