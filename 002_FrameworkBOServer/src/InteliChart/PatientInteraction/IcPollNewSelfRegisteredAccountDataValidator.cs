/*
 * Defines FluentValidation rules for an account DTO. VendorPracticeId must pass the MustBeAGuid
 * check, and FirstName, LastName and BirthDate must not be empty. WithName fixes the property
 * names shown in error messages.
 */
using FluentValidation;
using cyviRix.FrameworkBO.InteliChart.Models;
using cyviRix.FrameworkBO.Util.ValidatorUtils;

namespace FrameworkBO.Server.InteliChart.PatientInteraction
{
    public class IcPollNewSelfRegisteredAccountDataValidator : AbstractValidator<IcInteliChartAccountDto>
    {
        public IcPollNewSelfRegisteredAccountDataValidator()
        {
            RuleFor(x => x.VendorPracticeId).MustBeAGuid().WithName("VendorPracticeId");
            RuleFor(x => x.FirstName).NotEmpty().WithName("FirstName");
            RuleFor(x => x.LastName).NotEmpty().WithName("LastName");
            RuleFor(x => x.BirthDate).NotEmpty().WithName("BirthDate");
        }
    }
}
