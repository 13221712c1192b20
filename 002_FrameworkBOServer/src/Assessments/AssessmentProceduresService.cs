/*
 * Adds or removes the visit procedures linked to an assessment form layout. Both public entry
 * points read the layout's procedure links and act on each linked procedure against the visit in
 * the parameters, through the injected visit procedure service. Adding skips links that have an
 * empty uid, procedures that are not found, procedures already performed on the visit, and
 * procedures with several vaccine types. It reports each outcome into the passed result as a
 * warning, an error, an added message or the vaccine flag. Deleting removes only performed,
 * undeleted visit procedures, asks for the lab order to be struck out when its observation order
 * has shipped, and sets flags on the delete result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppService.Core.Models.Lists;
using AppService.Core.Models.FND.VisitAssessment;
using FrameworkBO.Server.Interfaces.Assessments;
using Neo.Core;
using AppService.Core.Models.VisitProcedures;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.FNC;
using cyviRix.Prm.BusinessObject;

namespace FrameworkBO.Server.Assessments
{
    public class AssessmentProceduresService : IAssessmentProceduresService
    {
        private readonly IVisitProcedureService _visitProcedureService;

        public AssessmentProceduresService(IVisitProcedureService visitProcedureService)
        {
            _visitProcedureService = visitProcedureService;
        }

        /// <summary>
        /// Changes moveForwardResult in place and returns that same instance, so a layout with no
        /// linked procedures returns it untouched.
        /// </summary>
        public AssessmentMoveForwardResultDto AddProcedures(ObjectContext objectContext, AddAssessmentProcedureParams addParams, AssessmentMoveForwardResultDto moveForwardResult)
        {
            var procedures = GetProceduresAssociatedWithAssessment(objectContext, addParams.FormLayoutUid);
            foreach (var item in procedures)
            {
                AddProcedure(objectContext, item, addParams, moveForwardResult);
            }

            return moveForwardResult;
        }
        public void DeleteProcedures(ObjectContext objectContext, DeleteAssessmentProcedureParams deleteParams, AssessmentDeleteResultDto deleteResult)
        {
            // Empty procedure uids are filtered out here, before DeleteProcedure runs, whereas the
            // add path checks for them inside AddProcedure.
            var procedures = GetProceduresAssociatedWithAssessment(objectContext, deleteParams.FormLayoutUid)
                .Where(item => item.ProcedureUid != Guid.Empty);
            foreach (var item in procedures)
            {
                this.DeleteProcedure(objectContext, deleteParams, item, deleteResult);
            }
        }

        private void AddProcedure(ObjectContext objectContext, RelFormLayoutProcedure item, AddAssessmentProcedureParams addParams, AssessmentMoveForwardResultDto moveForwardResult)
        {
            if (item.ProcedureUid == Guid.Empty)
            {
                return;
            }

            // A uid that matches no ListProcedure row yields null, and the link is skipped without
            // a warning or an error.
            var procedure = objectContext.GetObjectFromTable<ListProcedure>(item.ProcedureUid, ObjectContext.LoadRules.Long);
            if (procedure == null)
            {
                return;
            }

            // This check runs before AllowMulti is looked at, so a performed, undeleted copy of
            // the procedure on the visit stops the add even when duplicates are allowed.
            if (ProcedureAlreadyExists(addParams.Visit, item.ProcedureUid))
            {
                return;
            }

            var vaccineUids = procedure.GetTypeOfVaccinesRelatedToProcedure();

            // This is false only when the procedure has more than one vaccine type, and in that
            // case a warning has already been added.
            if (!HandleVaccineConditions(vaccineUids, procedure, moveForwardResult))
            {
                return;
            }

            var request = CreateVisitProcedureRequest(procedure, vaccineUids, addParams.AllowMulti);
            var addProcedureResult = _visitProcedureService.CreateVisitProcedureNonAsync(
                objectContext,
                addParams.CurrentUser,
                addParams.CurrentUserSettings,
                addParams.Visit,
                request
                );
            // Failures and successes are both turned into entries on moveForwardResult, so a
            // failed add is never thrown from here.
            HandleAddProcedureResult(addProcedureResult, procedure, moveForwardResult);
        }

        private void DeleteProcedure(ObjectContext objectContext, DeleteAssessmentProcedureParams addParams, RelFormLayoutProcedure item, AssessmentDeleteResultDto deleteResult)
        {
            // This is set only when the procedure's observation order has shipped, and the delete
            // request then asks for the lab order to be struck out.
            var strikeoutLabOrder = false;

            // Only a performed, undeleted visit procedure is deleted, and if none is found nothing
            // happens for this link.
            var visitProcedure = GetByProcedure(addParams.Visit, item.ProcedureUid, servicePerformed: true);
            if (visitProcedure == null)
            {
                return;
            }

            var observationOrderStatusChecker = new ObservationOrderStatusChecker();
            var observationOrder = observationOrderStatusChecker.GetObservationOrderIfNotPerformedLabOrder(addParams.Visit,visitProcedure);

            if (observationOrder != null && observationOrderStatusChecker.HasShipped(observationOrder))
            {
                strikeoutLabOrder = true;
            }

            var request = CreateDeleteRequest(addParams, strikeoutLabOrder);

            var (procedureDeleted, deletedVisitProcedure) = _visitProcedureService.DeleteVisitProcedure(
                objectContext, addParams.CurrentUser, addParams.Visit,
                visitProcedure, request);

            // The flags are only ever set to true, so across the DeleteProcedures loop they end
            // true if any one procedure was deleted or had its immunizations removed.
            if (procedureDeleted)
            {
                deleteResult.ProcedureDeleted = true;

                if (deletedVisitProcedure.ImmunizationsRemoved)
                {
                    deleteResult.VaccineDeleted = true;
                }
            }
        }

        private bool ProcedureAlreadyExists(Visit visit, Guid procedureUid, bool isPerformed = true)
        {
            // The interpolated string turns {{0}} into a literal {0}, so the filter keeps
            // positional placeholders that FindFirst fills from the object array; a match needs
            // the uid, the given performed state and IsDeleted false.
            return visit.VisitProcedureVisit.FindFirst(
                $"ProcedureUid = {{0}} and IsPerformed = {{1}} and IsDeleted = {{2}}",
                new object[] { procedureUid, isPerformed, false }) != null;
        }

        /// <summary>
        /// Example: with no vaccine uids it returns true and leaves HasVaccineChanges alone; with
        /// one uid it sets HasVaccineChanges and returns true; with two uids it adds the warning
        /// Unable to add "SP (code) description" and returns false.
        /// </summary>
        private bool HandleVaccineConditions(List<Guid> vaccineUids, ListProcedure procedure, AssessmentMoveForwardResultDto result)
        {
            if (!vaccineUids.Any())
            {
                return true;
            }

            if (vaccineUids.Count > 1)
            {
                result.Warnings.Add($"Unable to add \"{CreateMessage("SP", procedure)}\". Please order from SP and select vaccine.");
                return false;
            }

            result.HasVaccineChanges = true;
            return true;
        }

        /// <summary>
        /// The created visit procedure is always marked performed, which is the state that
        /// ProcedureAlreadyExists and GetByProcedure match on.
        /// </summary>
        private VisitProcedureCreateRequestDto CreateVisitProcedureRequest(ListProcedure procedure, List<Guid> vaccineUids, bool allowMulti)
        {
            return new VisitProcedureCreateRequestDto
            {
                CreateDto = new VisitProcedureCreateDto
                {
                    IsAllowDuplicates = allowMulti,
                    IsPerformed = true,
                    TypeOfVaccines = vaccineUids
                },
                Procedure = new ProcedureDto
                {
                    ProcedureId = procedure.ProcedureUid,
                    ShortDescription = procedure.ShortDescription
                }
            };
        }
        private void HandleAddProcedureResult(AppService.Frameworks.Validation.CommandResult<CreatedVisitProcedure> addProcedureResult, ListProcedure procedure, AssessmentMoveForwardResultDto moveForwardResult)
        {
            // Failures are handled in a fixed order: duplicate-procedure errors are dropped
            // silently, permission errors become warnings, and any other failure goes to Errors
            // with the procedure uid, the description and the validation text.
            if (!addProcedureResult.IsSuccess)
            {
                if (IgnoreError(addProcedureResult))
                {
                    return;
                }

                if (IsDoNotHavePermissionError(addProcedureResult, moveForwardResult))
                {
                    return;
                }

                var errors = addProcedureResult.GetValidationResultErrorMessages();

                var errorMessage = $"Failed to add procedure ({procedure.ProcedureUid}) {procedure.ShortDescription} Error={errors}";
                moveForwardResult.Errors.Add(errorMessage);

                return;
            }

            // If the created visit procedure or its procedure is null, CreateMessage receives null
            // and the added message reads just SP () with nothing after it.
            var addedProcedure = addProcedureResult.Result.VisitProcedure?.Procedure;
            moveForwardResult.SPsAddedMessages.Add(CreateMessage("SP", addedProcedure));
        }

        private VisitProcedureDeleteRequestDto CreateDeleteRequest(DeleteAssessmentProcedureParams addParams, bool strikeoutLabOrder)
        {
            return new VisitProcedureDeleteRequestDto
            {
                IsCompleted = addParams.Visit?.IsCompleted ?? false,
                StrikeoutLabOrder = strikeoutLabOrder,
                RestrictedVisitIds = addParams.RestrictedVisitUids
            };
        }
        private IEntityObjectList<RelFormLayoutProcedure> GetProceduresAssociatedWithAssessment(ObjectContext objectContext, Guid formLayoutUid)
        {
            var factory = new RelFormLayoutProcedureFactory(objectContext);
            // Returns every RelFormLayoutProcedure row whose FormLayoutUid equals the given uid.
            var procedures = factory.Find("FormLayoutUid={0}", new object[] { formLayoutUid });
            return procedures;
        }

        private VisitProcedure GetByProcedure(Visit visit, Guid procedureUid, bool servicePerformed)
        {
            return visit.VisitProcedureVisit.FindFirst("ProcedureUid={0} AND IsPerformed={1} AND IsDeleted = FALSE", procedureUid, servicePerformed);
        }

        /// <summary>
        /// Returns true for a successful result, although HandleAddProcedureResult only calls this
        /// after a failure; a failure with no message text is never ignored.
        /// </summary>
        private bool IgnoreError(AppService.Frameworks.Validation.CommandResult<CreatedVisitProcedure> addProcedureResult)
        {
            if (addProcedureResult.IsSuccess)
            {
                return true;
            }

            var errors = addProcedureResult.GetValidationResultErrorMessages();
            if (string.IsNullOrEmpty(errors))
            {
                return false;
            }

            // This is a case-sensitive substring match on the combined error text.
            return errors.Contains("Duplicate procedure");
        }

        private bool IsDoNotHavePermissionError(AppService.Frameworks.Validation.CommandResult<CreatedVisitProcedure> addProcedureResult, AssessmentMoveForwardResultDto result)
        {
            if (addProcedureResult.IsSuccess)
            {
                return true;
            }

            var errors = addProcedureResult.GetValidationResultErrorMessages();
            if (string.IsNullOrEmpty(errors))
            {
                return false;
            }

            if (errors.Contains("permission to add"))
            {
                // The whole error text becomes the warning, not just the part that matched.
                result.Warnings.Add(errors);
                return true;
            }

            return false;
        }

        private string CreateMessage(string prefix, ListProcedure procedure)
        {
            // Example: prefix SP, code X1 and description Flu shot give SP (X1) Flu shot, and a
            // null procedure gives SP () with nothing after it.
            return prefix + " (" + procedure?.Code + ") " + procedure?.ShortDescription;
        }
    }
}
