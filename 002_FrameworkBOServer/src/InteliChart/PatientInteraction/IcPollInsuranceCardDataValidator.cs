/*
 * FluentValidation rules for insurance card data. The vendor person and practice ids must pass
 * MustBeAGuid, each named after its property. The front card image must be non-null.
 */
using FluentValidation;
using cyviRix.FrameworkBO.InteliChart.Models;
using cyviRix.FrameworkBO.Util.ValidatorUtils;

namespace FrameworkBO.Server.InteliChart.PatientInteraction
{
    public class IcPollInsuranceCardDataValidator : AbstractValidator<IcInsuranceCardInfoDto>
    {
        public IcPollInsuranceCardDataValidator()
        {
            RuleFor(x => x.VendorPersonId)
                .MustBeAGuid().WithName(nameof(IcInsuranceCardInfoDto.VendorPersonId));

            RuleFor(x => x.VendorPracticeId)
                .MustBeAGuid().WithName(nameof(IcInsuranceCardInfoDto.VendorPracticeId));

            RuleFor(x => x.InsuranceCardFrontImage)
                .NotNull().WithMessage($"{nameof(IcInsuranceCardInfoDto.InsuranceCardFrontImage)} is required.");
        }
    }
}
