/*
 * Handles CDSM requests by passing them to injected actions. OpenUiAsync forwards its request
 * unchanged. GetReportAsync first fetches a report and stops early on a failed command or a
 * reported error. Otherwise it reconciles the report and wraps any reconcile failure the same way.
 * Every error response echoes the request's three identifiers so the caller can match it to its
 * request.
 */
using AppService.Core.Models.AucCdsm;
using AppService.Core.Models.Users.Settings;
using AppService.Core.Models.VisitProcedures;
using AppService.Frameworks.Validation;
using FluentValidation.Results;
using cyviRix.Framework.Context;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.Repositories;
using cyviRix.FrameworkBO.Services.AucCsdm.Actions;
using cyviRix.FrameworkBO.Services.Cdsm;
using cyviRix.FrameworkBO.Services.Cdsm.Mappers;
using cyviRix.FrameworkBO.Services.Cdsm.Models;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using System;
using System.Threading.Tasks;

namespace cyviRix.FrameworkBO.Services.AucCsdm
{
    /// <summary>
    /// Groups the user, their settings, the visit and the create payload passed together when a
    /// procedure is added to a visit.
    /// </summary>
    public class AucCdsmVisitProcedureCreateRequest
    {
        public CurrentUserDto CurrentUser { get; set; }
        public CurrentUserSettingsDto CurrentUserSettings { get; set; }
        public Visit Visit { get; set; }
        public VisitProcedureCreateRequestDto CreateRequest { get; set; }
    }

    /// <summary>
    /// Unlike the create request, this carries the existing visit procedure and no user settings.
    /// </summary>
    public class AucCdsmVisitProcedureDeleteRequest
    {
        public CurrentUserDto CurrentUser { get; set; }
        public Visit Visit { get; set; }
        public VisitProcedure VisitProcedure { get; set; }
        public VisitProcedureDeleteRequestDto DeleteRequest { get; set; }
    }

    public class AucCdsmService : IAucCdsmService
    {
        private readonly IAucCdsmOpenUiAction _cdsmOpenUiAction;
        private readonly IAucCdsmReportAction _cdsmReportAction;
        private readonly IAucCdsmReconcileReportAction _aucCdsmReconcileReportAction;

        public AucCdsmService(IAucCdsmOpenUiAction cdsmOpenUiAction, IAucCdsmReportAction cdsmReportAction, IAucCdsmReconcileReportAction aucCdsmReconcileReportAction)
        {
            _cdsmOpenUiAction = cdsmOpenUiAction;
            _cdsmReportAction = cdsmReportAction;
            _aucCdsmReconcileReportAction = aucCdsmReconcileReportAction;
        }

        public Task<CommandResult<AucCdsmOpenUiResponseDto>> OpenUiAsync(ObjectContext objectContext, AucCdsmOpenUiRequestDto openUiRequestDto)
            =>  _cdsmOpenUiAction.OpenUiAsync(objectContext, openUiRequestDto);

        /// <summary>
        /// Only the inner request goes to the report action. The user, settings and restricted
        /// visits reach the reconcile step alone.
        /// </summary>
        public async Task<CommandResult<AucCdsmReportResponseDto>> GetReportAsync(ObjectContext objectContext, AucCdsmGetReportRequestDetailDto getReportRequestDetailDto)
        {
            var response = await _cdsmReportAction.ReportAsync(objectContext, getReportRequestDetailDto.AucCdsmGetReportRequest);

            // A failed command is checked before Result is read, and its validation messages are
            // joined into one error text.
            if (response.IsFailure)
            {
                return BuildResponse(new AucCdsmActionDetails { Error = response.GetValidationResultErrorMessages() }, getReportRequestDetailDto.AucCdsmGetReportRequest);
            }
            // A command can succeed yet carry an error from the report source. Whitespace-only
            // text counts as no error.
            if (!string.IsNullOrWhiteSpace(response.Result.Error))
            {
                return BuildResponse(new AucCdsmActionDetails { Error = response.Result.Error }, getReportRequestDetailDto.AucCdsmGetReportRequest);
            }

            // Runs synchronously once the report has been awaited.
            return ReconcileReport(objectContext, getReportRequestDetailDto, response);
        }

        /// <summary>
        /// A successful reconcile result is returned unchanged. On failure, only its validation
        /// messages are kept and put into the standard error response.
        /// </summary>
        private CommandResult<AucCdsmReportResponseDto> ReconcileReport(ObjectContext objectContext, AucCdsmGetReportRequestDetailDto getReportRequestDetailDto, CommandResult<CdsmReports> response)
        {
            var actionInProcessResult = _aucCdsmReconcileReportAction.Reconcile(objectContext, getReportRequestDetailDto, response.Result);
            if (actionInProcessResult.IsSuccess)
            {
                return actionInProcessResult;
            }
            return BuildResponse(new AucCdsmActionDetails { Error = actionInProcessResult.GetValidationResultErrorMessages() }, getReportRequestDetailDto.AucCdsmGetReportRequest);
        }

        /// <summary>
        /// Copies just the customer, session and visit procedure ids from the request plus the
        /// given details. No report data is set.
        /// </summary>
        private AucCdsmReportResponseDto BuildResponse(AucCdsmActionDetails details, AucCdsmGetReportRequestDto getReportRequestDto)
        {
            var responseDto = new AucCdsmReportResponseDto
            {
                CustomerUUId = getReportRequestDto.CustomerUUId,
                SessionUUId = getReportRequestDto.SessionUUId,
                VisitProcedureId = getReportRequestDto.VisitProcedureId,
                ActionDetails = details,
            };
            return responseDto;
        }
    }

}
