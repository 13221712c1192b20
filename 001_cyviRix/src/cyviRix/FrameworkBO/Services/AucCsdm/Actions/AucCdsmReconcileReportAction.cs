/*
 * Reconciles one visit procedure against the most recent report in a CdsmReports response.
 * Reconcile first validates the request, then picks the report with the latest consultation time,
 * checks that its customer and session ids match the request, and validates the report; these
 * steps are chained through CommandResult.OnSuccess, and a failure from the request or report
 * checks comes back as a CommandResult. The procedure service then reconciles inside a child
 * ObjectContext. That context is saved only when the result carries action details. An XML audit
 * entry is written afterwards, and the response echoes the request ids. AucCdsmReconcileResult
 * carries the action and audit details between these steps.
 */
using AppService.Core.Models.AucCdsm;
using AppService.Frameworks.Validation;
using Ardalis.GuardClauses;
using FluentValidation.Results;
using cyviRix.Framework.Interfaces;
using cyviRix.Framework.NeoWrapper;
using cyviRix.Framework.Xml;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.Services.AucCsdm.Validators;
using cyviRix.FrameworkBO.Services.Cdsm;
using cyviRix.FrameworkBO.Services.Cdsm.Models;
using cyviRix.FrameworkBO.Services.Cdsm.Validators;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using System;
using System.Linq;
using System.Xml.Linq;
using System.Xml.Serialization;
using static cyviRix.FrameworkBO.Services.Cdsm.Models.CdsmReports;

namespace cyviRix.FrameworkBO.Services.AucCsdm.Actions
{
    /// <summary>
    /// Reconciles a visit procedure with the latest report received from the decision support service
    /// </summary>
    public class AucCdsmReconcileReportAction : IAucCdsmReconcileReportAction
    {
        private readonly IAucCdsmProcedureService _aucCdsmProcedureService;
        private readonly IAucCdsmProceduresRepository _aucCdsmProceduresRepository;
        private readonly AucCdsmGetReportRequestDetailValidator _aucCdsmGetReportRequestDetailValidator;
        private readonly CdsmReportValidator _cdsmReportValidator;
        private readonly IAucCdsmAudit _aucCdsmAudit;
        private readonly ICdsmLogger _logger;

        public AucCdsmReconcileReportAction(
            IAucCdsmProcedureService aucCdsmProcedureService,
            IAucCdsmProceduresRepository aucCdsmProceduresRepository,
            AucCdsmGetReportRequestDetailValidator aucCdsmGetReportRequestDetailValidator,
            CdsmReportValidator cdsmReportValidator,
            IAucCdsmAudit aucCdsmAudit,
            ICdsmLogger logger
           )
        {
            _aucCdsmProcedureService = aucCdsmProcedureService;
            _aucCdsmProceduresRepository = aucCdsmProceduresRepository;
            _aucCdsmGetReportRequestDetailValidator = aucCdsmGetReportRequestDetailValidator;
            _cdsmReportValidator = cdsmReportValidator;
            _aucCdsmAudit = aucCdsmAudit;
            _logger = logger;
        }

        /// <summary>
        /// Returns any failed result from request or report validation as it is, otherwise the
        /// outcome of reconciling the chosen report. A missing visit procedure, or a null guard
        /// tripped while building parameters, throws instead of producing a failed result.
        /// </summary>
        public CommandResult<AucCdsmReportResponseDto> Reconcile(
            ObjectContext objectContext,
            AucCdsmGetReportRequestDetailDto getReportRequestDetailDto,
            CdsmReports reports)
        {
            var reportResult = GetValidatedLatestReport(getReportRequestDetailDto, reports);

            return reportResult
                .OnSuccess(() => ReconcileReceivedReport(objectContext, getReportRequestDetailDto, reportResult.Result));
        }

        private CommandResult<CdsmReport> GetValidatedLatestReport(AucCdsmGetReportRequestDetailDto getReportRequestDetailDto, CdsmReports reports)
        {
            // Request validation runs first, so a malformed request fails before the reports are
            // looked at.
            var authorizedAccessResult = ValidateRequest(getReportRequestDetailDto);
            if (authorizedAccessResult.IsFailure)
            {
                // The non-generic failure is converted to a CommandResult<CdsmReport>, with null
                // given as the report value.
                return authorizedAccessResult.Convert<CdsmReport>(null);
            }

            var latestReport = GetLatestReportFromResponse(reports, getReportRequestDetailDto.AucCdsmGetReportRequest);

            // The latest report is checked by CdsmReportValidator and then passed on as the result
            // value.
            return latestReport
                .OnSuccess(() => ValidateReport(latestReport.Result))
                .OnSuccess(() => latestReport.Result);
        }

        private CommandResult<AucCdsmReportResponseDto> ReconcileReceivedReport(
            ObjectContext objectContext,
            AucCdsmGetReportRequestDetailDto getReportRequestDetailDto,
            CdsmReport report)
        {
            // Audit writing and response building come after this step in the chain, once the
            // procedure service has returned and any child-context save has run.
            var reconcileResult = ReconcileReport(objectContext, getReportRequestDetailDto, report);

            return reconcileResult
                .OnSuccess(() => CreateReconcileAuditEntry(objectContext, reconcileResult.Result.AuditDetails))
                .OnSuccess(() => BuildResponse(reconcileResult.Result.ActionDetails, getReportRequestDetailDto.AucCdsmGetReportRequest));
        }

        private AucCdsmReportResponseDto BuildResponse(AucCdsmActionDetails details, AucCdsmGetReportRequestDto getReportRequestDto)
        {
            // The ids are copied from the request, not from the report;
            // GetLatestReportFromResponse already required customer and session ids to match.
            return new AucCdsmReportResponseDto
            {
                CustomerUUId = getReportRequestDto.CustomerUUId,
                SessionUUId = getReportRequestDto.SessionUUId,
                VisitProcedureId = getReportRequestDto.VisitProcedureId,
                ActionDetails = details
            };
        }

        private CommandResult<AucCdsmReconcileResult> ReconcileReport(
            ObjectContext objectContext,
            AucCdsmGetReportRequestDetailDto getReportRequestDetailDto,
            CdsmReport report)
        {
            // The child context is disposed when the using block ends, whether or not SaveChanges
            // was called.
            using (var childContext = ObjectContextFactory.CreateChildContext(objectContext, $"{nameof(AucCdsmReconcileReportAction)}.{nameof(ReconcileReport)}"))
            {
                // The lookup and the reconcile receive the parent objectContext; the child context
                // is used only for SaveChanges below.
                var visitProcedure = GetVisitProcedure(objectContext, getReportRequestDetailDto.AucCdsmGetReportRequest.VisitProcedureId);

                var result = _aucCdsmProcedureService.Reconcile(objectContext, CreateReconcileParameters(visitProcedure, report, getReportRequestDetailDto));

                if (result.IsFailure)
                {
                    return result;
                }

                // SaveChanges is issued only when the reconcile produced action details. A failed
                // reconcile has already returned above, before any save.
                if (result.Result.ActionDetails.HasDetails)
                {
                    childContext.SaveChanges();
                }

                return result;
            }
        }

        private CommandResult<CdsmReport> GetLatestReportFromResponse(
            CdsmReports reports,
            AucCdsmGetReportRequestDto getReportRequestDetailDto)
        {
            // A null response, or one with no records, fails with a message naming the requested
            // customer and session ids.
            if (reports == null || !reports.Records.Any())
            {
                var msg = $"No report returned for CustomerId {getReportRequestDetailDto.CustomerUUId} SessionId {getReportRequestDetailDto.SessionUUId}";

                return CommandResult.Failure<CdsmReport>(msg);
            }

            // The newest consultation wins: given records at 09:00 and 10:30, the 10:30 one is
            // chosen. OrderByDescending is stable, so on a tie the earlier record in the original
            // order is kept.
            var report = reports.Records
                .OrderByDescending(r => r.ConsultationDateTime)
                .FirstOrDefault();

            if (report == null)
            {
                var msg = $"No report returned for CustomerId {getReportRequestDetailDto.CustomerUUId} SessionId {getReportRequestDetailDto.SessionUUId}";

                return CommandResult.Failure<CdsmReport>(msg);
            }

            // Both the customer id and the session id must equal the request's. A report for
            // another session fails even when it is the newest.
            var sameReport = report.CustomerId.Equals(getReportRequestDetailDto.CustomerUUId)
                && report.SessionId.Equals(getReportRequestDetailDto.SessionUUId);

            if (sameReport)
            {
                // This relies on an implicit conversion from CdsmReport to
                // CommandResult<CdsmReport>.
                return report;
            }

            var failMsg = $"Report Received for CustomerId {report.CustomerId} SessionId {report.SessionId} but expected CustomerId {getReportRequestDetailDto.CustomerUUId} SessionId {getReportRequestDetailDto.SessionUUId}";

            return CommandResult.Failure<CdsmReport>(failMsg);
        }

        private ReconcileParameters CreateReconcileParameters(
            VisitProcedure visitProcedure,
            CdsmReport report,
            AucCdsmGetReportRequestDetailDto getReportRequestDetailDto)
        {
            // Guard.Against.Null throws ArgumentNullException, so a procedure without a visit
            // stops here, before ReconcileParameters reads visit data.
            Guard.Against.Null(visitProcedure, nameof(visitProcedure));
            Guard.Against.Null(visitProcedure.Visit, nameof(Prm.BusinessObject.Visit));
            Guard.Against.Null(report, nameof(report));
            Guard.Against.Null(getReportRequestDetailDto, nameof(getReportRequestDetailDto));

            var result = new ReconcileParameters(visitProcedure, getReportRequestDetailDto, report);

            // Logs the report's selected codes next to the original procedure at Info level. The
            // visit date is written here as day/month/year, while the audit details store
            // month/day/year.
            _logger.Instance().Info("Reconcile Report Received" + Environment.NewLine +
                "  CustomerId: " + result.Report.CustomerId + Environment.NewLine +
                "  SessionId: " + result.Report.SessionId + " " + Environment.NewLine +
                "  Orig Code: " + result.VisitProcedure.Code + " " + Environment.NewLine +
                string.Format("  IsPerformed: {0}", result.VisitProcedure.IsPerformed) + Environment.NewLine +
                "  Selected Code: " + result.Report.SelectedServiceCode + " " + Environment.NewLine +
                "  Selected Service Text: " + result.Report.SelectedServiceText + " " + Environment.NewLine +
                "  Selected Modifier: " + result.Report.HcpcsModifier + " " + Environment.NewLine +
                "  GCode: " + result.Report.QcdsmCode + " " + Environment.NewLine +
                "  AppropriatenessScore: " + result.Report.AppropriatenessScore + " " + Environment.NewLine +
                "  ProviderName: " + result.AuditDetails.ProviderName + " " + Environment.NewLine +
                "  VisitDate: " + result.VisitProcedure.Visit.VisitDate.ToString("dd/MM/yyyy") + Environment.NewLine +
                string.Format("  Visit IsComplete: {0} ", result.AuditDetails.VisitIsCompleted) + Environment.NewLine +
                string.Format("  VisitUid: {0}", result.VisitProcedure.VisitUid) + Environment.NewLine +
                string.Format("  Orig VisitProcedureUid: {0}", result.VisitProcedure.VisitProcedureUid));

            return result;
        }

        private VisitProcedure GetVisitProcedure(ObjectContext objectContext, string visitProcedureId)
        {
            Guid.TryParse(visitProcedureId, out Guid visitProcedureUid);

            var visitProcedure = _aucCdsmProceduresRepository.GetVisitProcedure(objectContext, visitProcedureUid);

            // The procedure, its Procedure, its Visit and Visit.Patient must all be present;
            // ReconcileParameters dereferences Visit.Patient directly.
            if (visitProcedure == null || visitProcedure.Procedure == null || visitProcedure.Visit == null || visitProcedure.Visit.Patient == null)
            {
                // This throws rather than returning a failed CommandResult, so the caller of
                // Reconcile sees it as an exception.
                throw new ArgumentException("Reconcile Report, VisitProcedure not found or Missing Procedure or Visit");
            }

            return visitProcedure;
        }

        private CommandResult ValidateRequest(AucCdsmGetReportRequestDetailDto getReportRequestDetailDto)
        {
            var validationResult = _aucCdsmGetReportRequestDetailValidator.Validate(getReportRequestDetailDto);
            var valid = validationResult.IsValid;
            var msg = $"Unable to Reconcile Procedures {string.Join(", ", validationResult.Errors)}";

            var resultMsg = valid
                ? string.Empty
                : msg;

            if (!valid)
            {
                return CommandResult.Failure(resultMsg);
            }

            return CommandResult.Success();
        }

        private CommandResult ValidateReport(CdsmReport report)
        {
            // string.Join calls ToString on each ValidationFailure, which gives its error message,
            // so all errors end up in one comma-separated failure text.
            var validationResult = _cdsmReportValidator.Validate(report);
            if (!validationResult.IsValid)
            {
                var msg = $"Unable to Validate Received Report {string.Join(", ", validationResult.Errors)}";

                return CommandResult.Failure(msg);
            }

            return CommandResult.Success();
        }

        /// <summary>
        /// Format string used to help identify visit in logs and errors
        /// </summary>
        public static string FormatIdText(AucCdsmGetReportRequestDto getReportRequestDto)
        {
            // The result ends with a trailing space, e.g. "VisitProcedureUid X CustomerUUId Y
            // SessionUUId Z ".
            return
                $"VisitProcedureUid {getReportRequestDto.VisitProcedureId} " +
                $"CustomerUUId {getReportRequestDto.CustomerUUId} " +
                $"SessionUUId {getReportRequestDto.SessionUUId} ";
        }

        #region Audit

        private void CreateReconcileAuditEntry(ObjectContext objectContext, AucCdsmAuditDetails auditDetails)
        {
            // The audit details are turned into XML, and the element's ToString text becomes the
            // audit changes value.
            var changes = SerializeAuditData(auditDetails);

            var description =
                $"Advanced Imaging Audit for Patient ExternalID: {auditDetails.PatientExternalId} Visit Date: {auditDetails.VisitDate}";

            _aucCdsmAudit.WriteAudit(objectContext, changes.ToString(), description, auditDetails.UserUid, auditDetails.PatientUid);
        }

        private XElement SerializeAuditData(AucCdsmAuditDetails auditDetails)
        {
            // Only the empty prefix mapped to the empty namespace is registered. With
            // XmlSerializer, this is the usual way to keep xsi and xsd declarations off the root
            // element.
            var ns = new XmlSerializerNamespaces();
            ns.Add("", "");

            var result = auditDetails.ToXElement(ns);

            return result;
        }

        #endregion
    }

    /// <summary>
    /// Result of the procedure service reconcile. ActionDetails decides whether the child context
    /// is saved and goes into the response; AuditDetails is serialized into the audit entry. Both
    /// properties start as new instances, not null.
    /// </summary>
    public class AucCdsmReconcileResult
    {
        public AucCdsmActionDetails ActionDetails { get; set; } = new AucCdsmActionDetails();

        public AucCdsmAuditDetails AuditDetails { get; set; } = new AucCdsmAuditDetails();
    }
}
