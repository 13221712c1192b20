/*
 * FluentValidation rules for an appointment status update. The vendor status id and appointment id
 * must both pass MustBeAGuid, each reported under its property name. OccurredOn must be present,
 * with a fixed "is required" message.
 */
using FluentValidation;
using FrameworkBO.Server.InteliChart.Models;
using cyviRix.FrameworkBO.Util.ValidatorUtils;

namespace FrameworkBO.Server.InteliChart.PatientInteraction
{
    public class IcPollAppointmentStatusUpdateValidator : AbstractValidator<IcAppointmentStatusUpdateDto>
    {
        public IcPollAppointmentStatusUpdateValidator()
        {
            RuleFor(x => x.VendorAppointmentStatusId)
                .MustBeAGuid().WithName(nameof(IcAppointmentStatusUpdateDto.VendorAppointmentStatusId));

            RuleFor(x => x.VendorAppointmentId)
                .MustBeAGuid().WithName(nameof(IcAppointmentStatusUpdateDto.VendorAppointmentId));

            RuleFor(x => x.OccurredOn).NotNull().WithMessage($"{nameof(IcAppointmentStatusUpdateDto.OccurredOn)} is required.");
        }
    }
}
