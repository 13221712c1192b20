using AppService.Core.Models.FND.ActiveProblem;
using AppService.Core.Models.FNC;
using AppService.Core.Repositories;
using FrameworkBO.Server.Interfaces.UserSettings;
using AppService.Frameworks.Validation;
using cyviRix.Framework.Context;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace cyviRix.FrameworkBO.Interfaces.FND
{
    /// <summary>
    /// IActiveProblemService
    /// </summary>
    public interface IActiveProblemService
    {
        /// <summary>
        /// Builds the active problem content for a patient and visit, limited to the given
        /// restricted visits and decision support configurations.
        /// </summary>
        CommandResult<ActiveProblemDto> GetContent(CurrentUserDto user, IPrmCurrentUserSettingsRepository userSettingsRepo, ObjectContext objectContext, Guid patientId, Guid visitId, Guid filterId, List<Guid> restrictedVisitUids, IEnumerable<Guid> dstConfigIds);

        /// <summary>
        /// DeleteActiveProblem
        /// </summary>
        /// <param name="objectContext"></param>
        /// <param name="patientId"></param>
        /// <param name="visitId"></param>
        /// <param name="deleteProblem"></param>
        /// <returns></returns>
        CommandResult<ActiveProblemItemDto> DeleteActiveProblem(CurrentUserDto user, ObjectContext objectContext, Guid patientId, Guid visitId, ActiveProblemDeleteItemDto deleteProblem);

        /// <summary>
        /// ResolvedActiveProblem
        /// </summary>
        /// <param name="objectContext"></param>
        /// <param name="patientId"></param>
        /// <param name="visitId"></param>
        /// <param name="activeProblem"></param>
        /// <returns></returns>
        CommandResult<ActiveProblemItemDto> ResolvedActiveProblem(CurrentUserDto user, ObjectContext objectContext, Guid patientId, Guid visitId, ActiveProblemItemDto activeProblem);

        /// <summary>
        /// EditActiveProblem
        /// </summary>
        /// <param name="objectContext"></param>
        /// <param name="patientId"></param>
        /// <param name="visitId"></param>
        /// <param name="activeProblem"></param>
        /// <returns></returns>
        CommandResult<ActiveProblemItemDto> EditActiveProblem(CurrentUserDto user, ObjectContext objectContext, Guid patientId, Guid visitId, ActiveProblemItemDto activeProblem);


        /// <summary>
        /// When save is false, the diagnoses are added but not saved, so the caller must save the
        /// context afterwards. This runs asynchronously.
        /// </summary>
        Task<CommandResult<SaveDiagnosesResultDto>> AddDxs(CurrentUserDto user, ObjectContext objectContext, Guid patientId, Guid visitId, IList<DxDto> dxs, bool save = true);

        /// <summary>
        /// Add problems from diagnosis search results
        /// </summary>
        /// <param name="user"></param>
        /// <param name="objectContext"></param>
        /// <param name="patientId"></param>
        /// <param name="visitId"></param>
        /// <param name="problems"></param>
        /// <returns>Ids for created problem history rows</returns>
        CommandResult<IEnumerable<Guid>> AddProblems(CurrentUserDto user, ObjectContext objectContext, Guid patientId, Guid visitId, IEnumerable<Guid> problems);

        /// <summary>
        /// Replace an existing diagnosis with another. It is expected that 1 Active and Visit diagnosis will exist
        /// </summary>
        /// <param name="user"></param>
        /// <param name="objectContext"></param>
        /// <param name="patientId"></param>
        /// <param name="visitId"></param>
        /// <returns></returns>
        CommandResult<SaveDiagnosesResultDto> ReplaceDiagnosis(CurrentUserDto user, ObjectContext objectContext, Guid patientId, Guid visitId, ActiveProblemItemToReplaceDto itemToReplace);
    }
}
