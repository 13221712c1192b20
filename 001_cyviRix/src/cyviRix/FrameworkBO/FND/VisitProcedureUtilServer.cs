using cyviRix.Framework.Context;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.Prm.BusinessObject;
using System;

namespace cyviRix.FrameworkBO.FND
{
    /// <summary>
    /// Server-side steps for a visit procedure's orders.
    /// </summary>
    public static class VisitProcedureUtilServer
    {
        /// <summary>
        /// Marks the procedure's order as made by the user. The HL7 order messages themselves are written by the
        /// integration engine from the accessions the caller queues (hl7GenerateAccessions); that engine is not here.
        /// </summary>
        public static void CreateOrderMessages(IChartAccessUtility cau, CurrentUserDto user, VisitProcedure visitProcedure)
        {
            visitProcedure.LastModifiedByUid = user.UserUid;
            visitProcedure.LastModifiedDate = DateTime.Now;
        }
    }
}
