/*
 * FluentValidation rules for primary identification data. Only the vendor person and practice ids
 * are checked, and each must pass MustBeAGuid under its property name.
 */
using FluentValidation;
using cyviRix.FrameworkBO.InteliChart.Models;
using cyviRix.FrameworkBO.Util.ValidatorUtils;

namespace FrameworkBO.Server.InteliChart.PatientInteraction
{
    public class IcPollPrimaryIdentificationDataValidator : AbstractValidator<IcPrimaryIdentificationInfoDto>
    {
        public IcPollPrimaryIdentificationDataValidator()
        {
            RuleFor(x => x.VendorPersonId)
                .MustBeAGuid().WithName(nameof(IcPrimaryIdentificationInfoDto.VendorPersonId));
            RuleFor(x => x.VendorPracticeId)
                .MustBeAGuid().WithName(nameof(IcPrimaryIdentificationInfoDto.VendorPracticeId));
        }
    }
}
