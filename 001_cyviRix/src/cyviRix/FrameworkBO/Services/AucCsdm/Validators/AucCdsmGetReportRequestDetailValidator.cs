/*
 * Validates a report request detail by running the inner request validator and requiring the user
 * id, the user settings and the restricted visit list to be present.
 */
using FluentValidation;
using cyviRix.Framework.Context;
using cyviRix.FrameworkBO.Services.AucCsdm.Actions;


namespace cyviRix.FrameworkBO.Services.AucCsdm.Validators
{
    public class AucCdsmGetReportRequestDetailValidator  : AbstractValidator<AucCdsmGetReportRequestDetailDto>
    {
        public AucCdsmGetReportRequestDetailValidator()
        {
            // FluentValidation runs a child validator only when the property is not null, so a
            // null inner request passes this rule.
            RuleFor(x => x.AucCdsmGetReportRequest).SetValidator(new AucCdsmGetReportRequestValidator());
            RuleFor(x => x.CurrentUser.UserUid).NotNull().WithMessage("CurrentUser.UserUid is required");
            RuleFor(x => x.CurrentUserSettings).NotNull().WithMessage("CurrentUserSettings cannot be null");
            RuleFor(x => x.RestrictedVisitUids).NotNull().WithMessage("RestrictedVisitUids cannot be null");
        }
    }
}
