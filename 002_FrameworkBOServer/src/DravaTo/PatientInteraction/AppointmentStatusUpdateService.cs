/*
 * Sets a vendor-supplied appointment to a new appointment status, rejecting unknown or inactive
 * statuses, and may then raise a cancellation-fee charge. Update first finds the appointment by
 * its id string, then finds the status by parsing its id as a Guid, and returns a Failure for each
 * lookup that finds nothing. If the status is the same as the current one, it returns Success and
 * changes nothing. Otherwise it assigns the new status, and if the appointment reports the status
 * as changed, ApplyCancellationFeeIfRequired decides whether to generate a cancellation superbill
 * in an automatically chosen batch. All changes stay on objects in the passed ObjectContext;
 * nothing here saves them.
 */
using System;
using AppService.Frameworks.Validation;
using FrameworkBO.Server.InteliChart.Extensions;
using FrameworkBO.Server.InteliChart.Models;
using cyviRix.Prm.BusinessObject;
using Neo.Core;

namespace FrameworkBO.Server.InteliChart.PatientInteraction
{
    public class AppointmentStatusUpdateService : IAppointmentStatusUpdateService
    {
        public CommandResult Update(ObjectContext objectContext, IcAppointmentStatusUpdateDto updateDto)
        {
            var appointment = LookupAppointment(objectContext, updateDto.VendorAppointmentId);
            if (appointment == null)
            {
                return CommandResult.Failure("VendorAppointmentId is not a valid Appointment.");
            }

            var appointmentStatus = LookupAppointmentStatus(objectContext, updateDto.VendorAppointmentStatusId);
            if (appointmentStatus == null)
            {
                return CommandResult.Failure("VendorAppointmentStatusId is not a valid AppointmentStatus.");
            }
            if (appointmentStatus.Inactive)
            {
                // The inactive check runs before the equality check, so an inactive status fails
                // even when the appointment already has it.
                return CommandResult.Failure(CreateResultMessage("Specified AppointmentStatus is Inactive", updateDto.VendorAppointmentId,
                    updateDto.VendorAppointmentStatusId,appointmentStatus.Name));
            }

            // Returning here when the status is unchanged makes a repeated message harmless, and
            // ApplyCancellationFeeIfRequired is not reached a second time.
            if (appointment.AppointmentStatusUid == appointmentStatus.AppointmentStatusUid)
            {
                return CommandResult.Success();
            }

            appointment.AppointmentStatusUid = appointmentStatus.AppointmentStatusUid;
            // Fee handling depends on the appointment's own change flag, which is read after the
            // assignment above.
            if (appointment.AppointmentStatusChanged)
            {
                ApplyCancellationFeeIfRequired(objectContext, appointment);
            }
            return CommandResult.Success();
        }

        private void ApplyCancellationFeeIfRequired(ObjectContext objectContext, Appointment appointment)
        {
            // The fee decision is made for the status just assigned, because the uid is read back
            // from the appointment.
            var feeDetails =
                appointment.TargetStatusCallsForChargeCancelationFee(appointment.AppointmentStatusUid);
            if (!feeDetails.ChargeFee)
            {
                return;
            }

            var providerUid = appointment.Provider.PersonUid;
            // An appointment whose provider has no person uid gets no charge, and the method
            // returns without a message.
            if (providerUid == Guid.Empty)
            {
                return;
            }

            var personUid = Guid.Empty;
            // Provider and Provider.FinancialCenter were loaded as spans in LookupAppointment, so
            // this call does not trigger another fetch for them.
            var batch = SuperbillProcedure.GetAutoAssignedBatchForNewSuperbillProcedure(objectContext,
                providerUid, personUid, appointment.Provider.FinancialCenter, out var batchIsFull);
            
            appointment.GenerateChargeCancelationSuperbill(feeDetails, providerUid, batch.ARBatchUid);
        }

        private string CreateResultMessage(string message, string appointmentId, string appointmentStatusId, string appointmentStatusName="")
        {
            // Example: ("Specified AppointmentStatus is Inactive", "A1", "S1", "Old") gives
            // "Specified AppointmentStatus is Inactive AppointmentStatus: (Old) S1 AppointmentId
            // A1".
            return $"{message} AppointmentStatus: ({appointmentStatusName}) {appointmentStatusId} AppointmentId {appointmentId}";
        }

        private Appointment LookupAppointment(ObjectContext objectContext, string appointmentId)
        {
            // A null or empty id gives null, which Update reports as an invalid appointment.
            if (string.IsNullOrEmpty(appointmentId))
            {
                return null;
            }
            var spec = new FetchSpecification(ObjectContext.EntityMapFactory.GetMap(typeof(Appointment), true))
            {
                // The id string is placed into the qualifier, and at most one row is read without
                // locking. The spans preload the status, site and provider objects that the fee
                // step uses later.
                Qualifier  = Qualifier.Format("AppointmentUid = {0}", appointmentId),
                FetchLimit = 1,
                NoLock = true,
                Spans = new[]
                {
                    "ListAppointmentStatus",
                    "ListServiceSite",
                    "Provider",
                    "Provider.FinancialCenter"
                }
            };
            
            return (Appointment) objectContext.GetObject(spec);
        }

        private ListAppointmentStatus LookupAppointmentStatus(ObjectContext objectContext, string appointmentStatusId)
        {
            if (string.IsNullOrEmpty(appointmentStatusId))
            {
                return null;
            }

            // An id that is not a Guid gives null rather than an exception, so Update reports it
            // as an invalid status.
            if (Guid.TryParse(appointmentStatusId, out var appointmentStatusUid))
            {
                return new ListAppointmentStatusFactory(objectContext).FindObject(appointmentStatusUid);
            }

            return null;
        }
    }
}
