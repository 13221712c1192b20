using System;
using System.Collections.Generic;
using cyviRix.Framework.Context;
using AppService.Core.Models.ChargeTicket;
using AppService.Core.Models.Security;
using Neo.Core;

namespace cyviRix.FrameworkBO.Interfaces.ChargeTicket
{
    /// <summary>
    /// IChargeTicketService
    /// </summary>
    public interface IChargeTicketService
    {
        /// <summary>
        /// AddVisitProcedure
        /// </summary>
        /// <param name="objectContext"></param>
        /// <param name="args"></param>
        /// <param name="currentUserTokenType"></param>
        /// <returns></returns>
        ChargeTicketAddProcedureResult AddVisitProcedure(ObjectContext objectContext, ChargeTicketServiceArguments.AddVisitProcedureArgs args, TokenType currentUserTokenType);

        /// <summary>
        /// DeleteVisitProcedure
        /// </summary>
        /// <param name="objectContext"></param>
        /// <param name="args"></param>
        /// <returns></returns>
        ChargeTicketDeleteProcedureResult DeleteVisitProcedure(ObjectContext objectContext, ChargeTicketServiceArguments.DeleteVisitProcedureArgs args);

        /// <summary>
        /// Gets the Prm detail of procedure
        /// </summary>
        /// <param name="objectContext"></param>
        /// <param name="procedureUid"></param>
        /// <returns></returns>
        ChargeTicketDetailDto GetChargeTicketProcedureDetail(ObjectContext objectContext, Guid procedureUid);

        /// <summary>
        /// GetSOChargeTicket
        /// </summary>
        /// <param name="objectContext"></param>
        /// <param name="args"></param>
        /// <returns></returns>
        IEnumerable<ChargeTicketCategoryDetail> GetSOChargeTicket(ObjectContext objectContext, ChargeTicketServiceArguments.GetDetailsArgs args);

        /// <summary>
        /// GetSPChargeTicket
        /// </summary>
        /// <param name="objectContext"></param>
        /// <param name="args"></param>
        /// <returns></returns>
        IEnumerable<ChargeTicketCategoryDetail> GetSPChargeTicket(ObjectContext objectContext, ChargeTicketServiceArguments.GetDetailsArgs args);

        /// <summary>
        /// GetVisitCheckoutChargeTicket
        /// </summary>
        /// <param name="objectContext"></param>
        /// <param name="args"></param>
        /// <returns></returns>
        IEnumerable<ChargeTicketCategoryDetail> GetVisitCheckoutChargeTicket(ObjectContext objectContext, ChargeTicketServiceArguments.GetDetailsArgs args);
    }
}
