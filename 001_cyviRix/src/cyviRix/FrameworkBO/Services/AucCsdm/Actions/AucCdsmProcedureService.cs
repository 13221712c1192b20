/*
 * Reconciles a visit's procedure with the codes chosen in a CDSM report. Reconcile chains four
 * steps with OnSuccess, so the first failure skips the rest: swap in a new visit procedure when
 * the report's service code differs, attach the HCPCS modifier, add the G-code procedure to the
 * visit if it is missing, then delete or strike out the replaced procedure. The steps share one
 * mutable ReconcileParameters: step one swaps VisitProcedure and OriginalVisitProcedure, and later
 * steps read those fields. Every step also appends details to ActionDetails and AuditDetails.
 */
using System.Collections.Generic;
using System.Linq;
using AppService.Core.Models.AucCdsm;
using AppService.Core.Models.Lists;
using AppService.Core.Models.VisitProcedures;
using AppService.Core.Models.Visits;
using AppService.Frameworks.Validation;
using cyviRix.FrameworkBO.FNC;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.Services.Cdsm;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using Neo.Framework;
using static AppService.Core.Models.AucCdsm.AucCdsmActionDetail;

namespace cyviRix.FrameworkBO.Services.AucCsdm.Actions
{
   public class AucCdsmProcedureService : IAucCdsmProcedureService {

      private readonly IAucCdsmProceduresRepository _aucCdsmProceduresRepository;
      private readonly IObservationOrderStatusChecker _observationOrderStatusChecker;
      private readonly ICdsmLogger _logger;
      /// <summary>
      /// Recorded as an ActionError detail when the newly selected code is already on the visit.
      /// </summary>
      private const string DuplicateProcedureSelectedText = "Duplicate procedure selected-please verify.";
      /// <summary>
      /// Only these detail types reach the user-facing ActionDetails.Details; every type still goes
      /// to DebugDetails and the audit actions.
      /// </summary>
      private readonly DetailsTypes[] ActionKeepList = new[] { DetailsTypes.VisitProcAction, DetailsTypes.ActionError };

      public AucCdsmProcedureService(IAucCdsmProceduresRepository aucCdsmProceduresRepository, IObservationOrderStatusChecker observationOrderStatusChecker, ICdsmLogger logger) {
         _aucCdsmProceduresRepository = aucCdsmProceduresRepository;
         _observationOrderStatusChecker = observationOrderStatusChecker;
         _logger = logger;
      }

      /// <summary>
      /// Step order matters: the modifier is attached to rps.VisitProcedure, which is the
      /// replacement procedure when step one created one, and deletion relies on
      /// OriginalVisitProcedure set by that step.
      /// </summary>
      public CommandResult<AucCdsmReconcileResult> Reconcile(ObjectContext objectContext, ReconcileParameters rps) {
         return CreateNewVisitProcedureIfNewCodeSelected(objectContext, rps).OnSuccess(() => AddModifierIfOneSelected(objectContext, rps))
            .OnSuccess(() => AddGcodeToVisitIfNotAlreadyAdded(objectContext, rps))
            .OnSuccess(() => DeleteOriginalVisitProcedureIfNewProcedureWasSelected(objectContext, rps))
            .OnSuccess(() => CommandResult.Success<AucCdsmReconcileResult>(new AucCdsmReconcileResult { ActionDetails = rps.ActionDetails, AuditDetails = rps.AuditDetails }));
      }

      private CommandResult CreateNewVisitProcedureIfNewCodeSelected(ObjectContext objectContext, ReconcileParameters rps) {
         // Matching codes need no replacement, so OriginalVisitProcedure is not touched here.
         if (rps.VisitProcedure.Code == rps.Report.SelectedServiceCode) {
            return CommandResult.Success<VisitProcedure>(rps.VisitProcedure);
         }
         // The duplicate check only adds a warning detail; creation still goes ahead because the
         // create request allows duplicates.
         AddDuplicateResponseDetailIfCodeAlreadyExists(objectContext, rps);
         return CreateNewVisitProcedure(objectContext, rps);
      }

      private void AddDuplicateResponseDetailIfCodeAlreadyExists(ObjectContext objectContext, ReconcileParameters rps) {
         // The match is on visit, selected service code and the current procedure's performed
         // flag.
         var existingVisitProcedure = _aucCdsmProceduresRepository.GetVisitProcedureByCode(objectContext, rps.VisitProcedure.VisitUid, rps.Report.SelectedServiceCode, rps.VisitProcedure.IsPerformed);
         if (existingVisitProcedure != null) {
            AddDetailTextToResponse(rps, DuplicateProcedureSelectedText, DetailsTypes.ActionError);
         }
      }

      private CommandResult CreateNewVisitProcedure(ObjectContext objectContext, ReconcileParameters rps) {
         var selectedProcedure = GetProcedureWithAddIfNotExist(objectContext, rps);
         var newVisitProcedure = CreateNewVisitProcedureFromExistingVisitProcedure(objectContext, rps, selectedProcedure);
         // Bookkeeping runs only if creation succeeded; on failure the failed result is returned
         // and rps is left unchanged.
         return newVisitProcedure.OnSuccess(() => NewVisitProcedureCreated(rps, newVisitProcedure.Result));
      }

      private void NewVisitProcedureCreated(ReconcileParameters rps, VisitProcedure visitProcedure) {
         // The original must be saved before VisitProcedure is overwritten, because the detail
         // text and the later delete step both read it.
         rps.OriginalVisitProcedure = rps.VisitProcedure;
         rps.VisitProcedure = visitProcedure;
         rps.AuditDetails.AddedVisitProcedureDescription = visitProcedure.Description;
         rps.AuditDetails.AddedVisitProcedureCode = visitProcedure.Code;
         var detail = $"Visit Procedure with code {rps.OriginalVisitProcedure.Code} has been replaced with code {rps.VisitProcedure.Code}.";
         AddDetailTextToResponse(rps, detail, DetailsTypes.VisitProcAction);
      }

      private ListProcedure GetProcedureWithAddIfNotExist(ObjectContext objectContext, ReconcileParameters rps) {
         // The procedure definition is added and saved in a separate sibling context, then read
         // again through objectContext, so the returned ListProcedure comes from the caller's
         // context rather than the disposed sibling.
         using (var copyContext = objectContext.CreateSiblingContext()) {
            var listProcedure = _aucCdsmProceduresRepository.AddSelectedProcedureIfNotDefined(copyContext, rps.Report);
            if (listProcedure.IsCreated) {
               var detail = $"Procedure Added {listProcedure.Code} {listProcedure.ShortDescription} {listProcedure.ProcedureUid}";
               // VisitProcActionDebug is not in ActionKeepList, so this reaches only the debug
               // details, audit actions and log.
               AddDetailTextToResponse(rps, detail, DetailsTypes.VisitProcActionDebug);
            }
            copyContext.SaveChanges(true, 30);
            listProcedure = _aucCdsmProceduresRepository.GetListProcedure(objectContext, rps.Report.SelectedServiceCode);
            return listProcedure;
         }
      }

      /// <summary>
      /// The new procedure copies IsPerformed from the current one and is built from it as the
      /// source. IsAllowDuplicates is true so an existing row with the same code does not block
      /// creation, and diagnosis auto-linking is off.
      /// </summary>
      private CommandResult<VisitProcedure> CreateNewVisitProcedureFromExistingVisitProcedure(ObjectContext objectContext, ReconcileParameters rps, ListProcedure selectedProcedure) {
         var visit = _aucCdsmProceduresRepository.GetVisit(objectContext, rps.VisitProcedure.VisitUid);
         var createRequest = new AucCdsmVisitProcedureCreateRequest {
            CurrentUser = rps.RequestDetail.CurrentUser,
            CurrentUserSettings = rps.RequestDetail.CurrentUserSettings,
            Visit = visit,
            CreateRequest = new VisitProcedureCreateRequestDto {
               CreateDto = new VisitProcedureCreateDto {
                  IsAllowDuplicates = true, IsPerformed = rps.VisitProcedure.IsPerformed,
                  IsAutoLinkDxCpt = ProviderBase.AutoLinkDxCpts.No, TypeOfVaccines = new List<System.Guid>(),
                  RestrictedVisitIds = rps.RequestDetail.RestrictedVisitUids
               },
               Procedure = new ProcedureDto {ProcedureId = selectedProcedure.ProcedureUid, Code = selectedProcedure.Code, ShortDescription = selectedProcedure.ShortDescription}
            }
         };
         return _aucCdsmProceduresRepository.CreateFromExistingVisitProcedure(objectContext, createRequest, rps.VisitProcedure);
      }

      /// <summary>
      /// A null, empty or whitespace modifier means none was selected, so this step is a successful
      /// no-op.
      /// </summary>
      private CommandResult AddModifierIfOneSelected(ObjectContext objectContext, ReconcileParameters rps) {
         if (string.IsNullOrWhiteSpace(rps.Report.HcpcsModifier)) {
            return CommandResult.Success();
         }
         var getModifierResult = GetListProcedureModifier(objectContext, rps);
         // A lookup failure is returned as is, which also stops the G-code and delete steps.
         return getModifierResult.OnSuccess(() => AddModifierIfNotAlreadyAdded(rps, getModifierResult.Result));
      }

      private CommandResult<ListProcedureModifier> GetListProcedureModifier(ObjectContext objectContext, ReconcileParameters rps) {
         var lpm = _aucCdsmProceduresRepository.GetListProcedureModifier(objectContext, rps.Report.HcpcsModifier);
         // An unknown modifier fails the whole reconcile rather than being skipped.
         if (lpm == null) {
            return CommandResult.Failure<ListProcedureModifier>($"Undefined Modifier Selected {rps.Report.HcpcsModifier}.");
         }
         return lpm;
      }

      private CommandResult AddModifierIfNotAlreadyAdded(ReconcileParameters rps, ListProcedureModifier lpm) {
         // A modifier already on the procedure counts as success and records no detail.
         if (_aucCdsmProceduresRepository.HasModifierAlreadyBeenAdded(rps.VisitProcedure, lpm.ProcedureModifierUid)) {
            return CommandResult.Success();
         }
         return AddSelectedModifier(rps, lpm);
      }

      private CommandResult AddSelectedModifier(ReconcileParameters rps, ListProcedureModifier lpm) {
         // A false return from AddModifier is reported as the four-modifier limit being reached.
         if (!_aucCdsmProceduresRepository.AddModifier(rps.VisitProcedure, lpm.ProcedureModifierUid)) {
            return CommandResult.Failure($"Unable to add modifier {lpm.ExternalID}, limit of 4 has been reached.");
         }
         var detail = $"Modifier {lpm.ANSICode} added to Procedure {rps.VisitProcedure.Name}.";
         // DetailsTypes.Action is not in ActionKeepList, so this message is debug and audit only.
         AddDetailTextToResponse(rps, detail, DetailsTypes.Action);
         return CommandResult.Success();
      }

      /// <summary>
      /// The G-code is looked up on the same visit with the same performed flag; if one exists,
      /// nothing is added.
      /// </summary>
      private CommandResult AddGcodeToVisitIfNotAlreadyAdded(ObjectContext objectContext, ReconcileParameters rps) {
         var visitProcedure = GetGcodeProcedureIfItHasBeenAddedToVisit(objectContext, rps.VisitProcedure.VisitUid, rps.Report.QcdsmCode, rps.VisitProcedure.IsPerformed);
         if (visitProcedure != null) {
            return CommandResult.Success();
         }
         var gcodeProcResult = GetGcodeProcedure(objectContext, rps);
         return gcodeProcResult.OnSuccess(() => CreateVisitProcedureForGCode(objectContext, rps, gcodeProcResult.Result));
      }

      /// <summary>
      /// The visit is loaded here so its VisitDate can appear in the success detail.
      /// </summary>
      private CommandResult CreateVisitProcedureForGCode(ObjectContext objectContext, ReconcileParameters rps, ListProcedure lp) {
         var visit = _aucCdsmProceduresRepository.GetVisit(objectContext, rps.VisitProcedure.VisitUid);
         return CreateVisitProcedure(objectContext, rps, lp, visit)
            .OnSuccess(() => {
               AddDetailTextToResponse(rps, $"Procedure {lp.Code} {lp.ShortDescription} has been added to Visit {visit.VisitDate}.", DetailsTypes.VisitProcAdd);
               return CommandResult.Success();
            });
      }

      /// <summary>
      /// Unlike the selected service code, a missing G-code definition is not created; the step
      /// fails with this message.
      /// </summary>
      private CommandResult<ListProcedure> GetGcodeProcedure(ObjectContext objectContext, ReconcileParameters rps) {
         var listProcedure = _aucCdsmProceduresRepository.GetListProcedure(objectContext, rps.Report.QcdsmCode);
         if (listProcedure != null) {
            return listProcedure;
         }
         var detail = $"Unable to add GCode, Procedure {rps.Report.QcdsmCode} is not defined.";
         return CommandResult.Failure<ListProcedure>(detail);
      }

      /// <summary>
      /// Unlike the replacement in CreateNewVisitProcedureFromExistingVisitProcedure, this request
      /// turns diagnosis auto-linking on and does not set IsAllowDuplicates.
      /// </summary>
      private CommandResult CreateVisitProcedure(ObjectContext objectContext, ReconcileParameters rps, ListProcedure lp, Visit visit) {
         var createRequest = new AucCdsmVisitProcedureCreateRequest {
            CurrentUser = rps.RequestDetail.CurrentUser,
            CurrentUserSettings = rps.RequestDetail.CurrentUserSettings,
            Visit = visit,
            CreateRequest = new VisitProcedureCreateRequestDto {
               CreateDto = new VisitProcedureCreateDto {
                  IsPerformed = rps.VisitProcedure.IsPerformed, IsAutoLinkDxCpt = ProviderBase.AutoLinkDxCpts.Yes, TypeOfVaccines = new List<System.Guid>(),
                  RestrictedVisitIds = rps.RequestDetail.RestrictedVisitUids
               },
               Procedure = new ProcedureDto {ProcedureId = lp.ProcedureUid, Code = lp.Code, ShortDescription = lp.ShortDescription}
            }
         };
         var createResult = _aucCdsmProceduresRepository.CreateVisitProcedure(objectContext, createRequest);
         return createResult;
      }

      private CommandResult DeleteOriginalVisitProcedureIfNewProcedureWasSelected(ObjectContext objectContext, ReconcileParameters rps) {
         // This runs only after step one replaced the procedure; an original already flagged
         // IsDelete is left alone.
         if (rps.OriginalVisitProcedure == null || rps.OriginalVisitProcedure.IsDelete) {
            return CommandResult.Success();
         }
         var visit = _aucCdsmProceduresRepository.GetVisit(objectContext, rps.VisitProcedure.VisitUid);
         var deleteRequest = new AucCdsmVisitProcedureDeleteRequest {
            CurrentUser = rps.RequestDetail.CurrentUser,
            Visit = visit,
            VisitProcedure = rps.OriginalVisitProcedure,
            DeleteRequest = new VisitProcedureDeleteRequestDto() {
               IsCompleted = visit.IsCompleted,
               StrikeoutLabOrder = IsStrikeoutLabOrderRequired(visit, rps.OriginalVisitProcedure)
            }
         };
         // The strikeout decision is copied into the audit before the delete is issued.
         rps.AuditDetails.StrikeoutLabOrder = deleteRequest.DeleteRequest.StrikeoutLabOrder;
         _aucCdsmProceduresRepository.DeleteVisitProcedure(objectContext, deleteRequest);
         // The delete call returns nothing, so the outcome is read from the original row's state
         // afterwards.
         return VisitProcedureDeleted(rps, visit);
      }

      private CommandResult VisitProcedureDeleted(ReconcileParameters rps, Visit visit) {
         // Deleted or Detached means the row was removed; any other state means it stayed and is
         // reported as struck out.
         var isDeleted = rps.OriginalVisitProcedure.RowState == System.Data.DataRowState.Deleted || rps.OriginalVisitProcedure.RowState == System.Data.DataRowState.Detached;
         var detail = isDeleted ?
            $"Visit Procedure Deleted {rps.AuditDetails.OrigVisitProcedureCode} {rps.AuditDetails.OrigVisitProcedureDescription} Visit {visit.VisitDate}"
            : $"Visit Procedure Struck Out {rps.AuditDetails.OrigVisitProcedureCode} {rps.AuditDetails.OrigVisitProcedureDescription} Visit {visit.VisitDate}.";
         // Clearing the original makes a repeat call to the delete step return success at its
         // first check.
         rps.OriginalVisitProcedure = null;
         AddDetailTextToResponse(rps, detail, DetailsTypes.VisitProcDelete);
         return CommandResult.Success();
      }

      /// <summary>
      /// A completed visit always strikes out. Otherwise strikeout is needed only when the checker
      /// finds a lab order that was not performed and has already shipped.
      /// </summary>
      private bool IsStrikeoutLabOrderRequired(Visit visit, VisitProcedure visitProcedure) {
         if (visit.IsCompleted) {
            return true;
         }
         var order = _observationOrderStatusChecker.GetObservationOrderIfNotPerformedLabOrder(visit, visitProcedure);
         return order != null && _observationOrderStatusChecker.HasShipped(order);
      }

      private VisitProcedure GetGcodeProcedureIfItHasBeenAddedToVisit(ObjectContext objectContext, System.Guid visitUid, string gcode, bool isPerformed) {
         var visitProcedure = _aucCdsmProceduresRepository.GetVisitProcedureByCode(objectContext, visitUid, gcode, isPerformed);
         return visitProcedure;
      }


      /// <summary>
      /// Each detail goes to DebugDetails and the audit action list, sets HasDetails and is logged.
      /// Only keep-list types go to Details: the duplicate warning (ActionError) appears there, but
      /// a G-code addition (VisitProcAdd) does not.
      /// </summary>
      private void AddDetailTextToResponse(ReconcileParameters rps, string detail, DetailsTypes detailType) {
         var formattedDetail = new AucCdsmActionDetail {DetailType = detailType, Detail = detail};
         if (ActionKeepList.Contains(detailType)) {
            rps.ActionDetails.Details.Add(formattedDetail);
         }
         rps.ActionDetails.DebugDetails.Add(formattedDetail);
         rps.AuditDetails.Actions.Add(detail);
         rps.ActionDetails.HasDetails = true;
         // The null-conditional on VisitProcedure keeps logging from throwing when no procedure is
         // set.
         _logger.Instance().Info($"Detail: {detail} for Visit: {rps.VisitProcedure?.VisitUid} Visit Date: {rps.AuditDetails.VisitDate}");
      }

   }
}
