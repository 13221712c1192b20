/*
 * Lower-level visit procedure steps: cloning, creating from a request or from an existing
 * procedure, vaccine and allergy-screening checks, history merge and copying modifiers. The create
 * and clone members take the order provider id explicitly, unlike the matching
 * IVisitProcedureService members, and return CommandResult<CreatedVisitProcedure> synchronously.
 */
using cyviRix.FrameworkBO.FNC;
using System;
using AppService.Core.Models.VisitProcedures;
using AppService.Frameworks.Validation;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using AppService.Core.Models.Users.Settings;
using cyviRix.Prm.BusinessObject.NonEntityObjects.PatientHistory;
using cyviRix.Framework.Context;
using System.Collections.Generic;

namespace cyviRix.FrameworkBO.Interfaces
{
    public interface IVisitProcedureCreation
    {
        CommandResult<CreatedVisitProcedure> CloneVisitProcedure(ObjectContext objectContext, CurrentUserDto currentUser, Visit visit, VisitProcedureCloneRequestDto requestDto, Guid orderProviderUid);

        CommandResult<CreatedVisitProcedure> CreateVisitProcedure(ObjectContext objectContext, CurrentUserDto currentUser, CurrentUserSettingsDto currentUserSettings, Visit visit, VisitProcedureCreateRequestDto requestDto, Guid orderProviderUid);

        /// <summary>
        /// The vaccine flag is passed in, so a caller can first obtain it from
        /// IsProcedureRelatedToVaccine.
        /// </summary>
        bool IsMedicationAllergyScreeningRequired(ObjectContext objectContext, Guid procedureUid, bool isProcedureRelatedToVaccine);

        bool IsProcedureRelatedToVaccine(ObjectContext objectContext, Guid procedureUid);

        /// <summary>
        /// Takes no object context, unlike the service version; restrictedVisitUids defaults to
        /// null.
        /// </summary>
        PatientProcedureHistoryMergeDto MergeHistoryRequiredOnAddPatientProcedure(Visit visit, Guid procedureUid, bool isServicePerformed, List<Guid> restrictedVisitUids = null);

        /// <summary>
        /// Copies modifiers from source onto destination; note that destination comes first.
        /// </summary>
        void MapModifiersToVisitProcedure(VisitProcedure destination, VisitProcedure source);

        /// <summary>
        /// Same inputs as CreateVisitProcedure plus the original procedure to build from.
        /// </summary>
        CommandResult<CreatedVisitProcedure> CreateVisitProcedureFromExistingProcedure(ObjectContext objectContext, CurrentUserDto currentUser, CurrentUserSettingsDto currentUserSettings, Visit visit, VisitProcedureCreateRequestDto requestDto, Guid orderProviderUid, VisitProcedure origVisitProcedure);
    }
}
