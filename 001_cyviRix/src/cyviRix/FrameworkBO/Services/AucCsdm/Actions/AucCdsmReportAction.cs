/*
 * Validates a CDSM get-report request, turns its customer and session ids into a
 * CdsmGetReportsRequest and awaits the code request proxy for the reports. Validation failures do
 * not throw or fail. They return a successful result whose CdsmReports carries the message in
 * Error, so callers must check Error as well as success. A null request and blank ids passed to
 * request building throw through guard clauses.
 */
using cyviRix.FrameworkBO.Interfaces.Cdsm;
using cyviRix.FrameworkBO.Services.AucCsdm.Validators;
using cyviRix.FrameworkBO.Services.Cdsm;
using cyviRix.FrameworkBO.Services.Cdsm.Models;
using static cyviRix.FrameworkBO.Services.Cdsm.Models.CdsmReports;
using cyviRix.Prm.BusinessObject;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Neo.Core;
using System.Threading.Tasks;
using AppService.Frameworks.Validation;
using AppService.Core.Models.AucCdsm;
using Ardalis.GuardClauses;
using FluentValidation.Results;

namespace cyviRix.FrameworkBO.Services.AucCsdm.Actions
{
    public class AucCdsmReportAction : IAucCdsmReportAction
    {
        private readonly ICdsmCodeRequestProxy _cdsmCodeRequestProxy;
        private readonly AucCdsmGetReportRequestValidator _aucCdsmGetReportRequestValidator;
        private readonly ICdsmLogger _logger;

        public AucCdsmReportAction(ICdsmCodeRequestProxy cdsmCodeRequestProxy,
            AucCdsmGetReportRequestValidator aucCdsmGetReportRequestValidator,
            ICdsmLogger logger)
        {
            _cdsmCodeRequestProxy = cdsmCodeRequestProxy;
            _aucCdsmGetReportRequestValidator = aucCdsmGetReportRequestValidator;
            _logger = logger;
        }

        /// <summary>
        /// Steps run in order: validate, build, send, and pass the proxy's result through
        /// ProcessResponse.
        /// </summary>
        public async Task<CommandResult<CdsmReports>> ReportAsync(ObjectContext objectContext,
            AucCdsmGetReportRequestDto getReportRequestDto)
        {
            var (isValid, errorMessage) = ValidateRequest(getReportRequestDto);

            if (!isValid)
            {
                // The error is wrapped in a Success result, so an invalid request can only be
                // detected through the report's Error field.
                var errorResponse = BuildResponse(errorMessage);
                return CommandResult.Success(errorResponse);
            }

            var getReportRequest = BuildGetReportRequest(getReportRequestDto);

            CommandResult<CdsmReports> response = await _cdsmCodeRequestProxy.GetLabReportsAsync(objectContext, getReportRequest);
           
            return ProcessResponse(getReportRequestDto, response);
        }

        /// <summary>
        /// Guard clauses throw with the given messages when either id is null or whitespace; only
        /// these two ids are copied into the outgoing request.
        /// </summary>
        private CdsmGetReportsRequest BuildGetReportRequest(AucCdsmGetReportRequestDto getReportRequestDetailDto)
        {
            Guard.Against.NullOrWhiteSpace(getReportRequestDetailDto.CustomerUUId,
                nameof(getReportRequestDetailDto.CustomerUUId),
                "CDSM Report Unable to Send GetReport Request - CustomerUUId is required");

            Guard.Against.NullOrWhiteSpace(getReportRequestDetailDto.SessionUUId,
                nameof(getReportRequestDetailDto.SessionUUId),
                "CDSM Report Unable to Send GetReport Request - SessionUUId is required");

            var cdsmGetReportsRequest = new CdsmGetReportsRequest
            {            
                CustomerUuId = getReportRequestDetailDto.CustomerUUId,
                SessionUuId = getReportRequestDetailDto.SessionUUId                        
            };

            return cdsmGetReportsRequest;
        }

        /// <summary>
        /// Returns the proxy's result unchanged; the request argument is not read.
        /// </summary>
        private CommandResult<CdsmReports> ProcessResponse(AucCdsmGetReportRequestDto getReportRequestDto, CommandResult<CdsmReports> response)
        {
            return response;           
        }

        private CdsmReports BuildResponse(string error)
        {
            var errorResponse = new CdsmReports
            {
                Error = error
            };

            return errorResponse;
        }

        /// <summary>
        /// A null request throws. Otherwise the validator's failures are joined with ", " after the
        /// "Unable to GetReport " prefix; for example, two failures A and B give "Unable to
        /// GetReport A, B". A valid request yields true and an empty message.
        /// </summary>
        private (bool, string) ValidateRequest(AucCdsmGetReportRequestDto getReportRequestDto)
        {
            Guard.Against.Null(getReportRequestDto, nameof(getReportRequestDto));

            var validationResult = _aucCdsmGetReportRequestValidator.Validate(getReportRequestDto);

            if (!validationResult.IsValid)
            {
                return (false,
                    $"Unable to GetReport {string.Join(", ", validationResult.Errors)}");
            }

            return (true, string.Empty);
        }

        /// <summary>
        /// Builds one line of labelled visit procedure, customer and session ids, each value
        /// followed by a space, so the text ends with a trailing space.
        /// </summary>
        public static string FormatIdText(AucCdsmGetReportRequestDto getReportRequestDto)
        {
            return $"VisitProcedureUid {getReportRequestDto.VisitProcedureId} " +
                   $"CustomerUUId {getReportRequestDto.CustomerUUId} " +
                   $"SessionUUId {getReportRequestDto.SessionUUId} ";
        }
    }
}
