/*
 * Holds FluentValidation rules for a polled intake event. The four vendor ids must each parse as a
 * GUID, OccurredOn must hold a real date, and the intake event type must be set.
 */
using FluentValidation;
using FrameworkBO.Server.InteliChart.Models;
using cyviRix.FrameworkBO.Util.ValidatorUtils;
using System;

namespace FrameworkBO.Server.InteliChart.PatientInteraction
{
    public class IcPollIntakeEventValidator : AbstractValidator<IcPollIntakeEventDto>
    {
        public IcPollIntakeEventValidator()
        {
            RuleFor(x => x.VendorPersonId)
                .MustBeAGuid<IcPollIntakeEventDto>()
                .WithName("VendorPersonId");

            RuleFor(x => x.VendorAppointmentId)
                .MustBeAGuid<IcPollIntakeEventDto>()
                .WithName("VendorAppointmentId");

            RuleFor(x => x.VendorPracticeId)
                .MustBeAGuid<IcPollIntakeEventDto>()
                .WithName("VendorPracticeId");

            RuleFor(x => x.VendorLocationId)
                .MustBeAGuid<IcPollIntakeEventDto>()
                .WithName("VendorLocationId");

            // A default DateTime equals DateTime.MinValue, so an OccurredOn left unset fails the
            // Must check and reports this message.
            RuleFor(x => x.OccurredOn)
                .NotNull()
                .Must(DoesDateTimeHaveValue)
                .WithMessage("OccurredOn DateTime is required");

            // An IntakeEventTypeId equal to NotSet fails here with the message below.
            RuleFor(x => x.IntakeEventTypeId)
                .NotNull()
                .NotEqual(IcAppointmentIntakeEventType.NotSet)
                .WithMessage("IntakeEventTypeId is required and must be a valid Id");
        }

        /// <summary>
        /// Rejects both DateTime extremes, not just MinValue.
        /// </summary>
        private bool DoesDateTimeHaveValue(DateTime dateTime)
        {
            return dateTime != DateTime.MinValue && dateTime != DateTime.MaxValue;
        }
    }
}
