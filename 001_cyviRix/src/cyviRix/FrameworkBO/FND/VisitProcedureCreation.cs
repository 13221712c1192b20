/*
 * Passes visit procedure requests through to the injected visit procedure service, adding one step
 * of its own. Creating a procedure from an existing one copies the existing procedure's modifiers
 * and units onto the new one. Nothing here saves the context.
 */
using AppService.Core.Models.Users.Settings;
using AppService.Core.Models.VisitProcedures;
using AppService.Frameworks.Validation;
using cyviRix.Framework.Context;
using cyviRix.FrameworkBO.FNC;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.Prm.BusinessObject;
using cyviRix.Prm.BusinessObject.NonEntityObjects.PatientHistory;
using Neo.Core;
using System;
using System.Collections.Generic;

namespace cyviRix.FrameworkBO.FND
{
    /// <summary>
    /// Visit procedure creation for callers that name the order provider (the AUC/CDSM procedures); it creates through
    /// the visit procedure service. A visit procedure keeps no order provider of its own, so the uid is not stored.
    /// </summary>
    public class VisitProcedureCreation : IVisitProcedureCreation
    {
        /// <summary>
        /// Set once by the constructor; every member except MapModifiersToVisitProcedure goes
        /// through it.
        /// </summary>
        private readonly IVisitProcedureService _visitProcedureService;

        public VisitProcedureCreation(IVisitProcedureService visitProcedureService)
        {
            _visitProcedureService = visitProcedureService;
        }

        public CommandResult<CreatedVisitProcedure> CloneVisitProcedure(ObjectContext objectContext, CurrentUserDto currentUser, Visit visit, VisitProcedureCloneRequestDto requestDto, Guid orderProviderUid)
        {
            // Reading Result returns at once, because the service's clone wraps an already
            // finished result in Task.FromResult.
            return _visitProcedureService.CloneVisitProcedure(objectContext, currentUser, visit, requestDto).Result;
        }

        public CommandResult<CreatedVisitProcedure> CreateVisitProcedure(ObjectContext objectContext, CurrentUserDto currentUser, CurrentUserSettingsDto currentUserSettings, Visit visit, VisitProcedureCreateRequestDto requestDto, Guid orderProviderUid)
        {
            // Calls the service's synchronous create directly, so no task is involved.
            return _visitProcedureService.CreateVisitProcedureNonAsync(objectContext, currentUser, currentUserSettings, visit, requestDto);
        }

        public bool IsMedicationAllergyScreeningRequired(ObjectContext objectContext, Guid procedureUid, bool isProcedureRelatedToVaccine)
        {
            return _visitProcedureService.IsMedicationAllergyScreeningRequired(objectContext, procedureUid, isProcedureRelatedToVaccine);
        }

        public bool IsProcedureRelatedToVaccine(ObjectContext objectContext, Guid procedureUid)
        {
            return _visitProcedureService.IsProcedureRelatedToVaccine(objectContext, procedureUid);
        }

        public PatientProcedureHistoryMergeDto MergeHistoryRequiredOnAddPatientProcedure(Visit visit, Guid procedureUid, bool isServicePerformed, List<Guid> restrictedVisitUids = null)
        {
            // The visit's own context is passed to the service for the history lookup.
            return _visitProcedureService.MergeHistoryRequiredOnAddPatientProcedure(visit.Context, visit, procedureUid, isServicePerformed, restrictedVisitUids);
        }

        public void MapModifiersToVisitProcedure(VisitProcedure destination, VisitProcedure source)
        {
            // All four slots are copied, so the destination keeps none of its own modifiers.
            destination.ProcedureModifier1Uid = source.ProcedureModifier1Uid;
            destination.ProcedureModifier2Uid = source.ProcedureModifier2Uid;
            destination.ProcedureModifier3Uid = source.ProcedureModifier3Uid;
            destination.ProcedureModifier4Uid = source.ProcedureModifier4Uid;
        }

        /// <summary>
        /// The new procedure takes the original's modifiers and units.
        /// </summary>
        public CommandResult<CreatedVisitProcedure> CreateVisitProcedureFromExistingProcedure(ObjectContext objectContext, CurrentUserDto currentUser, CurrentUserSettingsDto currentUserSettings, Visit visit, VisitProcedureCreateRequestDto requestDto, Guid orderProviderUid, VisitProcedure origVisitProcedure)
        {
            CommandResult<CreatedVisitProcedure> result = CreateVisitProcedure(objectContext, currentUser, currentUserSettings, visit, requestDto, orderProviderUid);
            // On a failed create nothing is copied, and the failure is returned unchanged.
            if (result.IsSuccess)
            {
                MapModifiersToVisitProcedure(result.Result.VisitProcedure, origVisitProcedure);
                // The original's units replace the default the create took from the procedure,
                // which is its UnitNull or 1.
                result.Result.VisitProcedure.Unit = origVisitProcedure.Unit;
            }
            return result;
        }
    }
}
