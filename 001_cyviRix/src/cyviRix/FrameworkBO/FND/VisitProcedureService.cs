/*
 * Works on a visit's procedures in the visit's own object context. Creating validates first
 * through IsCreateAllowed, then builds the visit procedure, optional diagnosis links and an
 * immunization entry. Cloning copies the visit's last procedure, and deleting removes the
 * procedure and the rows hanging off it. The Task-returning members run synchronously and return
 * finished tasks. The batch members process requests one at a time, in order, collecting each
 * result without stopping at a failure.
 */
using AppService.Core.Models.Lists;
using AppService.Core.Models.Users.Settings;
using AppService.Core.Models.VisitProcedures;
using AppService.Frameworks.Validation;
using cyviRix.Framework.Context;
using cyviRix.FrameworkBO.FNC;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace cyviRix.FrameworkBO.FND
{
    /// <summary>
    /// Adds, clones and removes the procedures (services) of a visit in the caller's context; the caller saves.
    /// </summary>
    public class VisitProcedureService : IVisitProcedureService
    {
        public Task<CommandResult<CreatedVisitProcedure>> CreateVisitProcedure(ObjectContext objectContext, CurrentUserDto currentUser, CurrentUserSettingsDto currentUserSettings, Visit visit, VisitProcedureCreateRequestDto requestDto)
        {
            // The work is synchronous; Task.FromResult only wraps the finished result.
            return Task.FromResult(CreateVisitProcedureNonAsync(objectContext, currentUser, currentUserSettings, visit, requestDto));
        }

        /// <summary>
        /// Fails for an unknown procedure or a duplicate (an undeleted procedure of the same code and performed state) unless
        /// duplicates are allowed. A performed procedure of one vaccine type also adds the visit's immunization entry.
        /// </summary>
        public CommandResult<CreatedVisitProcedure> CreateVisitProcedureNonAsync(ObjectContext objectContext, CurrentUserDto currentUser, CurrentUserSettingsDto currentUserSettings, Visit visit, VisitProcedureCreateRequestDto requestDto)
        {
            // A missing CreateDto behaves like a newly constructed one.
            VisitProcedureCreateDto createDto = requestDto.CreateDto ?? new VisitProcedureCreateDto();
            ValidationResults validation = IsCreateAllowed(visit, new VisitProcedureCreateValidationRequestDto
            {
                Procedure = requestDto.Procedure,
                IsAllowDuplicates = createDto.IsAllowDuplicates,
                IsServicePerformed = createDto.IsPerformed
            });
            // A failed check returns the validation messages and creates nothing.
            if (!validation.IsValid)
            {
                return CommandResult.Failure<CreatedVisitProcedure>(validation);
            }
            // The procedure is looked up in the visit's context, where validation has just found
            // it.
            ListProcedure procedure = visit.Context.GetObject<ListProcedure>(requestDto.Procedure.ProcedureId);
            VisitProcedure visitProcedure = visit.VisitItemCreate<VisitProcedure>(currentUser.Login, currentUser.UserUid);
            visitProcedure.SetProcedure(procedure);
            visitProcedure.IsPerformed = createDto.IsPerformed;
            visitProcedure.ProcedurePanelUid = createDto.ProcedurePanelId;
            Guid categoryUid;
            // An unparsable or missing category id leaves the category unset rather than failing.
            if (Guid.TryParse(createDto.ProcedureCategoryId, out categoryUid))
            {
                visitProcedure.ProcedureCategoryUid = categoryUid;
            }
            // The procedure's own unit count is the default, falling back to 1 when it has none.
            visitProcedure.Unit = procedure.UnitNull ?? 1;
            // IsCopyProcedureNotes takes the catalog procedure's notes; otherwise the notes come
            // from the request.
            visitProcedure.Notes = createDto.IsCopyProcedureNotes ? procedure.Notes : requestDto.Procedure.Notes;
            // The new order is the size of the visit's procedure collection, deleted ones
            // included.
            visitProcedure.DisplayOrder = visit.VisitProcedureVisit.Count;
            if (createDto.IsAutoLinkDxCpt == ProviderBase.AutoLinkDxCpts.Yes)
            {
                // Only with auto-link set to Yes is every undeleted diagnosis on the visit linked
                // to the new procedure. Each link's order is the procedure's link count at the
                // time the link is created.
                foreach (VisitDiagnosis visitDiagnosis in visit.VisitDiagnosisVisit.Where(vd => !vd.IsDelete))
                {
                    VisitProcedureDiagnosis link = visit.Context.CreateObject<VisitProcedureDiagnosis>();
                    link.VisitProcedureUid = visitProcedure.VisitProcedureUid;
                    link.VisitDiagnosisUid = visitDiagnosis.VisitDiagnosisUid;
                    link.DisplayOrder = visitProcedure.VisitProcedureDiagnosisVisitProcedure.Count;
                }
            }
            var created = new CreatedVisitProcedure { VisitProcedure = visitProcedure };
            // Vaccine types given on the request win over those the procedure lists, even when the
            // given list is empty.
            List<Guid> vaccineTypes = (createDto.TypeOfVaccines ?? procedure.GetTypeOfVaccinesRelatedToProcedure()).ToList();
            // Exactly one vaccine type is needed. Zero or several types, or an unperformed
            // procedure, add no immunization entry.
            if (createDto.IsPerformed && vaccineTypes.Count == 1)
            {
                ImmunizationHistory immunization = visit.VisitItemCreate<ImmunizationHistory>(currentUser.Login, currentUser.UserUid);
                immunization.PatientUid = visit.PatientUid;
                immunization.VisitProcedureUid = visitProcedure.VisitProcedureUid;
                immunization.TypeofVaccineUid = vaccineTypes[0];
                // The name is copied from the vaccine type the uid resolves to, and stays null
                // when it resolves to none.
                immunization.TypeofVaccineName = immunization.TypeofVaccine?.Name;
                // Local time, not UTC.
                immunization.OriginCreateTime = DateTime.Now;
                created.ImmunizationsAdded = true;
            }
            return CommandResult.Success(created);
        }

        public async Task<IEnumerable<CommandResult<CreatedVisitProcedure>>> CreateVisitProcedures(ObjectContext objectContext, CurrentUserDto currentUser, CurrentUserSettingsDto currentUserSettings, Visit visit, IList<VisitProcedureCreateRequestDto> requests)
        {
            var results = new List<CommandResult<CreatedVisitProcedure>>();
            foreach (VisitProcedureCreateRequestDto request in requests)
            {
                // Each create is awaited before the next starts. A failed request is recorded and
                // the loop goes on.
                results.Add(await CreateVisitProcedure(objectContext, currentUser, currentUserSettings, visit, request));
            }
            return results;
        }

        /// <summary>
        /// The clone request names nothing yet: the visit's last procedure is copied, with its modifiers, units and notes.
        /// </summary>
        public Task<CommandResult<CreatedVisitProcedure>> CloneVisitProcedure(ObjectContext objectContext, CurrentUserDto currentUser, Visit visit, VisitProcedureCloneRequestDto requestDto)
        {
            // The source is the last undeleted procedure by DisplayOrder; deleted ones are skipped
            // even if they are ordered later.
            VisitProcedure source = visit.VisitProcedureVisit.Where(vp => !vp.IsDelete).OrderBy(vp => vp.DisplayOrder).LastOrDefault();
            if (source == null)
            {
                // A visit with no undeleted procedure gives a failed result, not an exception.
                return Task.FromResult(CommandResult.Failure<CreatedVisitProcedure>("The visit has no procedure to clone."));
            }
            VisitProcedure clone = visit.VisitItemCreate<VisitProcedure>(currentUser.Login, currentUser.UserUid);
            clone.SetProcedure(source.Procedure);
            clone.IsPerformed = source.IsPerformed;
            clone.ProcedureCategoryUid = source.ProcedureCategoryUid;
            clone.ProcedurePanelUid = source.ProcedurePanelUid;
            clone.Unit = source.Unit;
            clone.Notes = source.Notes;
            clone.ProcedureModifier1Uid = source.ProcedureModifier1Uid;
            clone.ProcedureModifier2Uid = source.ProcedureModifier2Uid;
            clone.ProcedureModifier3Uid = source.ProcedureModifier3Uid;
            clone.ProcedureModifier4Uid = source.ProcedureModifier4Uid;
            // As in create, the order is the size of the whole procedure collection.
            clone.DisplayOrder = visit.VisitProcedureVisit.Count;
            return Task.FromResult(CommandResult.Success(new CreatedVisitProcedure { VisitProcedure = clone }));
        }

        public async Task<IEnumerable<CommandResult<CreatedVisitProcedure>>> CloneVisitProcedures(ObjectContext objectContext, CurrentUserDto currentUser, Visit visit, IList<VisitProcedureCloneRequestDto> requests)
        {
            var results = new List<CommandResult<CreatedVisitProcedure>>();
            foreach (VisitProcedureCloneRequestDto request in requests)
            {
                // Requests run one after another; a failure is recorded and the loop continues.
                results.Add(await CloneVisitProcedure(objectContext, currentUser, visit, request));
            }
            return results;
        }

        public ProcedureDto ConvertToDto(ListProcedure listProcedure)
        {
            // For example, ShortDescription "Flu shot" and Code "X1" give the DescriptionAndCode
            // "Flu shot (X1)".
            return new ProcedureDto
            {
                ProcedureId = listProcedure.ProcedureUid,
                Code = listProcedure.Code,
                ShortDescription = listProcedure.ShortDescription,
                Notes = listProcedure.Notes,
                DescriptionAndCode = listProcedure.ShortDescription + " (" + listProcedure.Code + ")"
            };
        }

        /// <summary>
        /// Removes the procedure with its diagnosis links and immunization entries (flagged deleted on a completed visit);
        /// its lab orders are flagged deleted only when asked to strike them out.
        /// </summary>
        public (bool success, DeletedVisitProcedure deletedVisitProcedure) DeleteVisitProcedure(ObjectContext objectContext, CurrentUserDto currentUser, Visit visit, VisitProcedure visitProcedure, VisitProcedureDeleteRequestDto requestDto)
        {
            // A null procedure, or one that belongs to another visit, returns (false, null) and
            // changes nothing.
            if (visitProcedure == null || visitProcedure.VisitUid != visit.VisitUid)
            {
                return (false, null);
            }
            // IsEM is read before anything is removed.
            var deleted = new DeletedVisitProcedure { IsEM = visitProcedure.IsEM };
            // ToList copies the undeleted immunizations first, so deleting them cannot disturb the
            // loop.
            foreach (ImmunizationHistory immunization in visitProcedure.ImmunizationHistoryVisitProcedure.Where(i => !i.IsDelete).ToList())
            {
                visit.VisitItemDelete(immunization, currentUser.Login, currentUser.UserUid);
                deleted.ImmunizationsRemoved = true;
            }
            if (requestDto.StrikeoutLabOrder)
            {
                // Lab orders are only flagged, never deleted, and only on request; without the
                // request they stay as they are.
                foreach (ObservationOrder order in visitProcedure.ObservationOrderVisitProcedure.ToList())
                {
                    order.IsDelete = true;
                }
            }
            foreach (VisitProcedureDiagnosis link in visitProcedure.VisitProcedureDiagnosisVisitProcedure.ToList())
            {
                // On a completed visit the diagnosis links are left in place; on an open visit
                // each link is deleted outright.
                if (!requestDto.IsCompleted)
                {
                    link.Delete();
                }
            }
            // The completed flag is passed on so that the visit decides how the procedure itself
            // is removed.
            visit.VisitItemDelete(visitProcedure, currentUser.Login, currentUser.UserUid, requestDto.IsCompleted);
            return (true, deleted);
        }

        public ValidationResults IsCreateAllowed(Visit visit, VisitProcedureCreateValidationRequestDto validationRequest)
        {
            var results = new ValidationResults();
            // A missing Procedure becomes Guid.Empty, which then goes to the lookup below.
            Guid procedureUid = validationRequest.Procedure?.ProcedureId ?? Guid.Empty;
            // The checks run in order and stop at the first failure, so at most one message comes
            // back.
            if (visit == null)
            {
                results.Add(new ValidationResult("Invalid visit."));
            }
            else if (visit.Context.GetObject<ListProcedure>(procedureUid) == null)
            {
                results.Add(new ValidationResult($"Procedure {procedureUid} not found."));
            }
            else if (!validationRequest.IsAllowDuplicates && visit.VisitProcedureVisit.Any(vp => !vp.IsDelete && vp.ProcedureUid == procedureUid && vp.IsPerformed == validationRequest.IsServicePerformed))
            {
                // A duplicate is an undeleted procedure with the same uid and the same performed
                // flag, so a performed and an unperformed copy of one code may coexist. The
                // message uses the request's Code.
                results.Add(new ValidationResult($"Duplicate procedure {validationRequest.Procedure.Code} on the visit."));
            }
            return results;
        }

        public IEnumerable<CommandResult<VisitProcedureCreateValidationRequestDto>> IsCreateAllowed(Visit visit, IEnumerable<VisitProcedureCreateValidationRequestDto> validationByProcedures)
        {
            // Each request is checked alone against the visit as it stands, so two identical
            // requests in one batch both pass. ToList runs all the checks at once.
            return validationByProcedures.Select(request =>
            {
                ValidationResults results = IsCreateAllowed(visit, request);
                return results.IsValid ? CommandResult.Success(request) : CommandResult.Failure<VisitProcedureCreateValidationRequestDto>(results);
            }).ToList();
        }

        /// <summary>
        /// A vaccine is screened for medication allergies.
        /// </summary>
        public bool IsMedicationAllergyScreeningRequired(ObjectContext objectContext, Guid procedureUid, bool isProcedureRelatedToVaccine)
        {
            // The answer is the caller's vaccine flag alone; the procedure is not looked up.
            return isProcedureRelatedToVaccine;
        }

        public bool IsProcedureRelatedToVaccine(ObjectContext objectContext, Guid procedureUid)
        {
            // An unknown procedure counts as not vaccine related.
            ListProcedure procedure = objectContext.GetObject<ListProcedure>(procedureUid);
            return procedure != null && procedure.GetTypeOfVaccinesRelatedToProcedure().Any();
        }

        /// <summary>
        /// A merge into the patient's procedure history is needed when a performed procedure was already performed at
        /// another of the patient's visits that the user may see; null when none is.
        /// </summary>
        public PatientProcedureHistoryMergeDto MergeHistoryRequiredOnAddPatientProcedure(ObjectContext objectContext, Visit visit, Guid procedureUid, bool isServicePerformed, List<Guid> restrictedVisitUids = null)
        {
            // An unperformed procedure never needs a merge.
            if (!isServicePerformed)
            {
                return null;
            }
            // The query fetches every performed row of the procedure, for all patients. The
            // deletion, visit, patient and restriction tests then run in memory. Visits in
            // restrictedVisitUids are ignored, and a null list means none are.
            bool performedBefore = new VisitProcedureFactory(objectContext)
                .Find("ProcedureUid = {0} and IsPerformed = {1}", procedureUid, true)
                .Any(vp => !vp.IsDelete && vp.VisitUid != visit.VisitUid && vp.Visit != null && vp.Visit.PatientUid == visit.PatientUid
                    && (restrictedVisitUids == null || !restrictedVisitUids.Contains(vp.VisitUid)));
            // The returned merge DTO is empty; only its being non-null signals that a merge is
            // needed.
            return performedBefore ? new PatientProcedureHistoryMergeDto() : null;
        }
    }
}
