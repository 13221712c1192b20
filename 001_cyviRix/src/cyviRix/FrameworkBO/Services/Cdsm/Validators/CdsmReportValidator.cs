/*
 * Validates one CDSM report by requiring seven fields, covering patient, service, code, customer,
 * session and consultation date, to be non-empty before the report is used.
 */
using FluentValidation;
using cyviRix.Framework.Context;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.Services.Cdsm.Models;
using cyviRix.FrameworkBO.WebServices.RestClients.Persivia.Cdsm;
using static cyviRix.FrameworkBO.Services.Cdsm.Models.CdsmReports;

namespace cyviRix.FrameworkBO.Services.Cdsm.Validators
{
    public class CdsmReportValidator: AbstractValidator<CdsmReport>
    {
        public CdsmReportValidator()
        {
            // The messages say null, but NotEmpty also fails on empty or whitespace-only strings.
            // Each failing field adds its own message.
            RuleFor(x => x.PatientMRN).NotEmpty().WithMessage("PatientMrn cannot be null");
            RuleFor(x => x.SelectedServiceText).NotEmpty().WithMessage("SelectedServiceText cannot be null");
            RuleFor(x => x.SelectedServiceCode).NotEmpty().WithMessage("SelectedServiceCode cannot be null");
            RuleFor(x => x.QcdsmCode).NotEmpty().WithMessage("QcdsmCode cannot be null");
            RuleFor(x => x.CustomerId).NotEmpty().WithMessage("CustomerId cannot be null");
            RuleFor(x => x.SessionId).NotEmpty().WithMessage("SessionId cannot be null");
            // If this property is a value type, NotEmpty also fails on its default value, not only
            // on null.
            RuleFor(x => x.ConsultationDate).NotEmpty().WithMessage("ConsultationDate cannot be null");

        }
    }
}
