using System;
using System.Collections.Generic;
using cyviRix.Framework.Context;
using AppService.Core.Models.ChargeTicket;
using cyviRix.FrameworkBO.ChargeTicket;
using System.Linq;
using Neo.Core;
using AppService.Core.Models.FND.History;
using AppService.Core.Models.Security;
using cyviRix.Prm.BusinessObject;

namespace cyviRix.FrameworkBO.Interfaces.ChargeTicket
{
    /// <summary>
    /// IChargeTicketRepository
    /// </summary>
    public interface IChargeTicketRepository
    {
        /// <summary>
        /// GetCategoriesForChargeTicketSO
        /// </summary>
        /// <param name="objectContext"></param>
        /// <param name="chargeTicketInfo"></param>
        /// <returns></returns>
        IList<ChargeTicketCategoryDetail> GetCategoriesForChargeTicketSO(ObjectContext objectContext, ChargeTicketInfo chargeTicketInfo);

        /// <summary>
        /// GetCategoriesForChargeTicketSP
        /// </summary>
        /// <param name="objectContext"></param>
        /// <param name="chargeTicketInfo"></param>
        /// <returns></returns>
        IList<ChargeTicketCategoryDetail> GetCategoriesForChargeTicketSP(ObjectContext objectContext, ChargeTicketInfo chargeTicketInfo);

        /// <summary>
        /// GetChargeTicketInfo
        /// </summary>
        /// <param name="objectContext"></param>
        /// <param name="user"></param>
        /// <param name="visitUid"></param>
        /// <param name="chargeTicketType"></param>
        /// <param name="currentUserTokenType"></param>
        /// <returns></returns>
        ChargeTicketInfo GetChargeTicketInfo(ObjectContext objectContext, CurrentUserDto user, Guid visitUid, ChargeTicketCategoryDetail.ChargeTicketType chargeTicketType, TokenType currentUserTokenType);

        /// <summary>
        /// Get Provider Mfu procedures
        /// </summary>
        /// <param name="objectContext"></param>
        /// <param name="findControlId"></param>
        /// <param name="chargeTicketInfo"></param>
        /// <param name="chargeTicketConfig"></param>
        /// <returns></returns>
        IList<ChargeTicketDetailDto> GetProviderMfuProcedures(ObjectContext objectContext, string findControlId, ChargeTicketInfo chargeTicketInfo, ChargeTicketConfig chargeTicketConfig);

        /// <summary>
        /// Get patient validated procedures;
        /// </summary>
        /// <param name="objectContext"></param>
        /// <param name="chargeTicketInfo"></param>
        /// <param name="chargeTicketConfig"></param>
        /// <returns></returns>
        IList<ChargeTicketDetailDto> GetPatientProcedures(ObjectContext objectContext, ChargeTicketInfo chargeTicketInfo, ChargeTicketConfig chargeTicketConfig);

        /// <summary>
        /// AddProcedureTypeOfVaccines
        /// </summary>
        /// <param name="objectContext"></param>
        /// <param name="procedureDetails"></param>
        void AddProcedureTypeOfVaccines(ObjectContext objectContext, IEnumerable<ChargeTicketDetailDto> procedureDetails);

        /// <summary>
        /// AddProcedureTypeOfVaccines
        /// </summary>
        /// <param name="objectContext"></param>
        /// <param name="procItems"></param>
        void AddProcedureTypeOfVaccines(ObjectContext objectContext, IEnumerable<IChargeTicketProcItemDto> procItems);

        /// <summary>
        /// Get ProcedureTypeOfVaccines
        /// </summary>
        /// <param name="objectContext"></param>
        /// <param name="procedureUid"></param>
        /// <returns></returns>
        ProcedureTypeofVaccineDto GetProcedureTypeOfVaccines(ObjectContext objectContext, Guid procedureUid);

        /// <summary>
        /// Get prm block rel category service procedure 
        /// </summary>
        /// <param name="objectContext"></param>
        /// <param name="procedureUid"></param>
        /// <returns></returns>
        ChargeTicketDetailDto GetChargeTicketProcedureDetail(ObjectContext objectContext, Guid procedureUid);

        /// <summary>
        /// GetRelChargeTicketSPRows
        /// </summary>
        /// <param name="objectContext"></param>
        /// <param name="category"></param>
        /// <returns></returns>
        IEntityObjectList<RelChargeTicketSP> GetRelChargeTicketSPRows(ObjectContext objectContext, ChargeTicketCategoryDetail category);

        /// <summary>
        /// GetRelChargeTicketSORows
        /// </summary>
        /// <param name="objectContext"></param>
        /// <param name="category"></param>
        /// <returns></returns>
        IEntityObjectList<RelChargeTicketSO> GetRelChargeTicketSORows(ObjectContext objectContext, ChargeTicketCategoryDetail category);

        /// <summary>
        /// DetermineProviderForAddVisitProcedures
        /// </summary>
        /// <param name="objectContext"></param>
        /// <param name="user"></param>
        /// <param name="visitUid"></param>
        /// <returns></returns>
        Guid DetermineProviderForAddVisitProcedures(ObjectContext objectContext, CurrentUserDto user, Guid visitUid);

        /// <summary>
        /// UpdateMfuMruListForUser
        /// </summary>
        /// <param name="objectContext"></param>
        /// <param name="providerUid"></param>
        /// <param name="findControlId"></param>
        /// <param name="procedureIds"></param>
        /// <param name="currentUserTokenType"></param>
        void UpdateMfuMruListForUser(ObjectContext objectContext, Guid providerUid, string findControlId, IList<Guid> procedureIds, TokenType currentUserTokenType);

        /// <summary>
        /// Method to Create instance of ChargeTicketDetailDto by ProcItem
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        ChargeTicketDetailDto CreateChargeTicketProcedureDetailFromProcItem(IChargeTicketProcItemDto item);

        /// <summary>
        /// Gets the ProcedurePanelItems from Procedure Panel groups
        /// </summary>
        /// <param name="objectContext"></param>
        /// <param name="procedurePanelUid"></param>
        /// <returns></returns>
        List<IChargeTicketProcItemDto> GetProceduresForPanel(ObjectContext objectContext, Guid procedurePanelUid);
    }
}
