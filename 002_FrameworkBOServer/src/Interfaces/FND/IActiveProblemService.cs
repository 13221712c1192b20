/*
 * Declares the operations on a patient's problems for a visit, each returning a CommandResult.
 * They cover reading content and history, reading and cleaning up the IMO list, deleting,
 * resolving and editing problems, adding diagnoses and problems, replacing a diagnosis, and two
 * user settings.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using AppService.Core.Models;
using AppService.Core.Models.FND.ActiveProblem;
using AppService.Core.Models.FNC;
using AppService.Core.Models.IMO.ImoProblem.Results;
using AppService.Core.Models.Users;
using AppService.Frameworks.Validation;
using cyviRix.Framework.Context;
using cyviRix.Prm.BusinessObject;
using FrameworkBO.Server.Interfaces.UserSettings;
using Neo.Core;

namespace FrameworkBO.Server.Interfaces.FND
{
    /// <summary>The server's problem list: the active problems of a patient, their IMO problem list and their edits.</summary>
    public interface IActiveProblemService
    {
        /// <summary>
        /// Patient, visit and filter ids are adjacent Guid parameters, with userId further on, so
        /// the compiler cannot catch them being passed in the wrong order.
        /// </summary>
        CommandResult<ActiveProblemDto> GetContent(CurrentUserDto user, IPrmCurrentUserSettingsRepository userSettingsRepo, ObjectContext objectContext,
            Guid patientId, Guid visitId, Guid filterId, List<Guid> restrictedVisitUids, IEnumerable<Guid> dstConfigIds, Guid userId);

        /// <summary>
        /// Takes CurrentUser, not the CurrentUserDto that the other methods take.
        /// </summary>
        CommandResult<ActiveProblemImoIplDto> GetImoIplContent(CurrentUser user, IPrmCurrentUserSettingsRepository userSettingsRepo, ObjectContext objectContext,
            Guid patientId, Guid visitId, List<Guid> restrictedVisitUids, GetProblemImoIplOptionsDto optionsDto);

        /// <summary>
        /// This setter and the filter-id getter below take no user parameter, so any user they act
        /// for is not passed in here.
        /// </summary>
        CommandResult<bool> SetUserSettingImoIplCategorizedChecked(ObjectContext objectContext, IPrmCurrentUserSettingsRepository userSettingsRepo, bool isImoIplCategorizedChecked);

        CommandResult<bool> ImoIplCleanup(CurrentUserDto user, ObjectContext objectContext, Guid patientId, Guid visitId, IEnumerable<ActiveProblemImoIplCleanupDto> cleanupList);

        CommandResult<ActiveProblemItemDto> DeleteActiveProblem(CurrentUserDto user, ObjectContext objectContext, Guid patientId, Guid visitId, ActiveProblemDeleteItemDto deleteProblem);

        CommandResult<ActiveProblemItemDto> ResolvedActiveProblem(CurrentUserDto user, ObjectContext objectContext, Guid patientId, Guid visitId, ActiveProblemItemDto activeProblem);

        CommandResult<ActiveProblemItemDto> EditActiveProblem(CurrentUserDto user, ObjectContext objectContext, Guid patientId, Guid visitId, ActiveProblemItemDto activeProblem);

        /// <summary>
        /// The only asynchronous member; save defaults to true.
        /// </summary>
        Task<CommandResult<SaveDiagnosesResultDto>> AddDxs(CurrentUserDto user, ObjectContext objectContext, Guid patientId, Guid visitId, IList<DxDto> dxs, bool save = true);

        /// <summary>
        /// Returns a collection of Guids rather than DTOs.
        /// </summary>
        CommandResult<IEnumerable<Guid>> AddProblems(CurrentUserDto user, ObjectContext objectContext, Guid patientId, Guid visitId, IEnumerable<Guid> problems);

        CommandResult<SaveDiagnosesResultDto> ReplaceDiagnosis(CurrentUserDto user, ObjectContext objectContext, Guid patientId, Guid visitId, ActiveProblemItemToReplaceDto itemToReplace);

        /// <summary>
        /// Here the restricted visits come before the patient and visit ids, unlike GetContent and
        /// GetImoIplContent, which take them after.
        /// </summary>
        CommandResult<ActiveProblemDto> GetProblemDiagnosisHistoryDetail(CurrentUserDto user, IPrmCurrentUserSettingsRepository userSettingsRepo, ObjectContext objectContext,
            List<Guid> restrictedVisitUids, Guid patientId, Guid visitId, Guid groupingId);

        CommandResult<Guid> GetUserSettingFNDProblemDiagnosisFilterId(ObjectContext objectContext, IPrmCurrentUserSettingsRepository userSettingsRepo);
    }
}
