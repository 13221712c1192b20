/*
 * Requires the customer, session and visit procedure ids of a report request. NotEmpty rejects
 * null, empty and whitespace-only strings.
 */
using AppService.Core.Models.AucCdsm;
using FluentValidation;


namespace cyviRix.FrameworkBO.Services.AucCsdm.Validators
{

    public class AucCdsmGetReportRequestValidator  : AbstractValidator<AucCdsmGetReportRequestDto>
    {
        public AucCdsmGetReportRequestValidator()
        {
            // All three rules run, and their messages add up in one result.
            RuleFor(x => x.CustomerUUId).NotEmpty().WithMessage("CustomerUuId is required");
            RuleFor(x => x.SessionUUId).NotEmpty().WithMessage("SessionUuId is required");                
            RuleFor(x => x.VisitProcedureId).NotEmpty().WithMessage("VisitProcedureId is required");
                        
        }
    }
}
