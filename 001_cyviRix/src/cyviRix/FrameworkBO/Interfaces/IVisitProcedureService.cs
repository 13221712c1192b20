/*
 * Service-level procedure operations on a visit: creating, cloning and deleting procedures,
 * converting list procedures to DTOs, and checking whether creation is allowed. Create and clone
 * come in single and batch async forms plus a synchronous create, and none of them take an order
 * provider id, unlike IVisitProcedureCreation.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using cyviRix.FrameworkBO.FNC;
using AppService.Core.Models.VisitProcedures;
using AppService.Frameworks.Validation;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using AppService.Core.Models.Users.Settings;
using AppService.Core.Models.Lists;
using cyviRix.Framework.Context;
using cyviRix.Prm.BusinessObject.NonEntityObjects.PatientHistory;
using System;

namespace cyviRix.FrameworkBO.Interfaces
{
	public interface IVisitProcedureService
	{
        Task<CommandResult<CreatedVisitProcedure>> CreateVisitProcedure(ObjectContext objectContext, CurrentUserDto currentUser, CurrentUserSettingsDto currentUserSettings, Visit visit, VisitProcedureCreateRequestDto requestDto);

        CommandResult<CreatedVisitProcedure> CreateVisitProcedureNonAsync(ObjectContext objectContext, CurrentUserDto currentUser, CurrentUserSettingsDto currentUserSettings, Visit visit, VisitProcedureCreateRequestDto requestDto);

        /// <summary>
        /// The batch form returns a sequence of CommandResults rather than one, so each request can
        /// carry its own outcome.
        /// </summary>
        Task<IEnumerable<CommandResult<CreatedVisitProcedure>>> CreateVisitProcedures(ObjectContext objectContext, CurrentUserDto currentUser, CurrentUserSettingsDto currentUserSettings, Visit visit, IList<VisitProcedureCreateRequestDto> requests);


        Task<CommandResult<CreatedVisitProcedure>> CloneVisitProcedure(ObjectContext objectContext, CurrentUserDto currentUser, Visit visit, VisitProcedureCloneRequestDto requestDto);

        Task<IEnumerable<CommandResult<CreatedVisitProcedure>>> CloneVisitProcedures(ObjectContext objectContext, CurrentUserDto currentUser, Visit visit, IList<VisitProcedureCloneRequestDto> requests);


        AppService.Core.Models.Lists.ProcedureDto ConvertToDto(ListProcedure listProcedure);


        (bool success, DeletedVisitProcedure deletedVisitProcedure) DeleteVisitProcedure(ObjectContext objectContext, CurrentUserDto currentUser, Visit visit, VisitProcedure visitProcedure, VisitProcedureDeleteRequestDto requestDto);

        /// <summary>
        /// DeleteVisitProcedure, above, returns a success flag and the deleted record as a tuple.
        /// This single overload returns ValidationResults, while the batch overload below returns a
        /// CommandResult sequence typed on the request DTO.
        /// </summary>
        ValidationResults IsCreateAllowed(Visit visit, VisitProcedureCreateValidationRequestDto validationRequest);

        IEnumerable<CommandResult<VisitProcedureCreateValidationRequestDto>> IsCreateAllowed(Visit visit, IEnumerable<VisitProcedureCreateValidationRequestDto> validationByProcedures);

        bool IsMedicationAllergyScreeningRequired(ObjectContext objectContext, Guid procedureUid, bool isProcedureRelatedToVaccine);

        bool IsProcedureRelatedToVaccine(ObjectContext objectContext, Guid procedureUid);

        /// <summary>
        /// Unlike the creation interface's version, this one takes an object context;
        /// restrictedVisitUids defaults to null.
        /// </summary>
        PatientProcedureHistoryMergeDto MergeHistoryRequiredOnAddPatientProcedure(ObjectContext objectContext, Visit visit, Guid procedureUid, bool isServicePerformed, List<Guid> restrictedVisitUids = null);
    }
}
