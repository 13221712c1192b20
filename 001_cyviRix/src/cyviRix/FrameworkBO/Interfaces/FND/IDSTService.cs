using cyviRix.Framework.Context;
using AppService.Core.Models.FND.DST;
using Neo.Core;
using System;
using System.Collections.Generic;
using AppService.Frameworks.Validation;
using AppService.Core.Models.FND.FndVisitProcedure;
using AppService.Core.Models.Security;
using AppService.Core.Models.Users.Settings;
using AppService.Core.Repositories;
using AppService.Core.Models.FND.FndPatientCarePlan;

namespace cyviRix.FrameworkBO.Interfaces.FND
{
    /// <summary>
    /// IDSTService
    /// </summary>
    public interface IDSTService
    {
        /// <summary>
        /// Observations are read within the restricted visits, using one decision support
        /// configuration.
        /// </summary>
        CommandResult<IList<DstObservationDto>> GetObservation(ObjectContext objectContext, Guid patientId, Guid visitId, List<Guid> restrictedVisitUids, Guid dstConfigId);

        /// <summary>
        /// Returns the current outstanding orders for one visit diagnosis, shaped by the user's
        /// note settings and token type.
        /// </summary>
        CommandResult<List<OrderServiceDetailDto>> GetCurrentOutStandingOrders(ObjectContext objectContext, List<Guid> restrictedVisitUids, CurrentUserDto user, TokenType currentUserTokenType, CurrentUserDPNSettingsDto userSettingsDto, Guid dstConfigId, Guid visitDiagnosisId);
        /// <summary>
        /// Leaves out orders from the given visit, so only orders from other visits are returned.
        /// </summary>
        CommandResult<List<OutstandingOrderDetailDto>> GetOutstandingOrders(ObjectContext objectContext, Guid patientId, Guid excludeVisitId, Guid dstConfigId);

        /// <summary>
        /// UpdateAssessment
        /// </summary>
        /// <param name="objectContext"></param>
        /// <param name="restrictedVisitUids"></param>
        /// <param name="user"></param>
        /// <param name="dstConfigId"></param>
        /// <param name="dxTextDto"></param>
        /// <returns></returns>
        CommandResult<DstDxTextDto> UpdateAssessment(ObjectContext objectContext, List<Guid> restrictedVisitUids, CurrentUserDto user, Guid dstConfigId, DstDxTextDto dxTextDto);

        /// <summary>
        /// UpdateDxPlan
        /// </summary>
        /// <param name="objectContext"></param>
        /// <param name="restrictedVisitUids"></param>
        /// <param name="user"></param>
        /// <param name="dstConfigId"></param>
        /// <param name="dxTextDto"></param>
        /// <returns></returns>
        CommandResult<DstDxTextDto> UpdateDxPlan(ObjectContext objectContext, List<Guid> restrictedVisitUids, CurrentUserDto user, Guid dstConfigId, DstDxTextDto dxTextDto);

        /// <summary>
        /// UpdateProblemStory
        /// </summary>
        /// <param name="objectContext"></param>
        /// <param name="restrictedVisitUids"></param>
        /// <param name="user"></param>
        /// <param name="dstConfigId"></param>
        /// <param name="dxTextDto"></param>
        /// <returns></returns>
        CommandResult<DstDxTextDto> UpdateProblemStory(ObjectContext objectContext, List<Guid> restrictedVisitUids, CurrentUserDto user, Guid dstConfigId, DstDxTextDto dxTextDto);

        /// <summary>
        /// AddVisitProcedure
        /// </summary>
        /// <param name="objectContext"></param>
        /// <param name="restrictedVisitUids"></param>
        /// <param name="user"></param>
        /// <param name="dstConfigId"></param>
        /// <param name="addVisitProcedureDx"></param>
        /// <returns></returns>
        CommandResult<DstDxTextDto> AddVisitProcedure(ObjectContext objectContext, List<Guid> restrictedVisitUids, CurrentUserDto user, CurrentUserSettingsDto currentUserSettings, Guid dstConfigId, DstAddVisitProcedureDxDto addVisitProcedureDx);

        /// <summary>
        /// EditVisitProcedure
        /// </summary>
        /// <param name="objectContext"></param>
        /// <param name="dstConfigId"></param>
        /// <param name="visitProcedure"></param>
        /// <returns></returns>
        CommandResult<OrderServiceDetailDto> EditVisitProcedure(ObjectContext objectContext, Guid dstConfigId, OrderServiceDetailDto visitProcedure);

        /// <summary>
        /// DeleteVisitProcedure
        /// </summary>
        /// <param name="objectContext"></param>
        /// <param name="restrictedVisitUids"></param>
        /// <param name="user"></param>
        /// <param name="dstConfigId"></param>
        /// <param name="visitProcedure"></param>
        /// <returns></returns>
        CommandResult<DeletedVisitProcedureResultDto> DeleteVisitProcedure(ObjectContext objectContext, List<Guid> restrictedVisitUids, CurrentUserDto user, Guid dstConfigId, OrderServiceDetailDto visitProcedure);
        /// <summary>
        /// Fills in the given goal list and returns it. The visit is optional, and visits outside
        /// the restricted list are not used.
        /// </summary>
        IList<FndObservationGoalDto> PopulateFndObservationGoalDto(ObjectContext objectContext, Guid patientUid, Guid? visitUid, IList<Guid> restrictedVisitUids, IList<FndObservationGoalDto> listObservationGoal);

        /// <summary>
        /// UpdateDstGoalText
        /// </summary>
        /// <param name="oc"></param>
        /// <param name="patientUid"></param>
        /// <param name="dstConfigId"></param>
        /// <param name="problemDxHistoryUid"></param>
        /// <param name="visitUid"></param>
        /// <param name="user"></param>
        /// <param name="restrictedVisitUids"></param>
        /// <param name="goalTextDto"></param>
        /// <returns></returns>
        CommandResult<DstDxTextDto> UpdateDstGoalText(ObjectContext oc, Guid patientUid, Guid dstConfigId, Guid problemDxHistoryUid, Guid visitUid, CurrentUserDto user, IList<Guid> restrictedVisitUids, FndGoalTextDto goalTextDto);

        /// <summary>
        /// UpdateDstInterventionText
        /// </summary>
        /// <param name="oc"></param>
        /// <param name="patientUid"></param>
        /// <param name="dstConfigId"></param>
        /// <param name="problemDxHistoryUid"></param>
        /// <param name="visitUid"></param>
        /// <param name="user"></param>
        /// <param name="restrictedVisitUids"></param>
        /// <param name="interventionTextDto"></param>
        /// <returns></returns>
        CommandResult<DstDxTextDto> UpdateDstInterventionText(ObjectContext oc, Guid patientUid, Guid dstConfigId, Guid problemDxHistoryUid, Guid visitUid, CurrentUserDto user, IList<Guid> restrictedVisitUids, FndInterventionTextDto interventionTextDto);

        /// <summary>
        /// UpdateDstGoalReviewText
        /// </summary>
        /// <param name="oc"></param>
        /// <param name="patientUid"></param>
        /// <param name="dstConfigId"></param>
        /// <param name="problemDxHistoryUid"></param>
        /// <param name="visitUid"></param>
        /// <param name="user"></param>
        /// <param name="restrictedVisitUids"></param>
        /// <param name="goalReviewTextDto"></param>
        /// <returns></returns>
        CommandResult<DstDxTextDto> UpdateDstGoalReviewText(ObjectContext oc, Guid patientUid, Guid dstConfigId, Guid problemDxHistoryUid, Guid visitUid, CurrentUserDto user, IList<Guid> restrictedVisitUids, FndGoalReviewTextDto goalReviewTextDto);
    }
}
