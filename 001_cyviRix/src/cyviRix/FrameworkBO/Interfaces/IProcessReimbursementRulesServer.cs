using cyviRix.Framework.Util;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using System;
using System.Collections.Generic;

namespace cyviRix.FrameworkBO.Interfaces
{
    /// <summary>
    /// Contract for running reimbursement rules against a visit procedure.
    /// </summary>
    public interface IProcessReimbursementRulesServer
    {
        #region Methods

        /// <summary>
        /// Method Processes reimbursement rules
        /// </summary>
        /// <param name="visitProcedure">Gets the visit procedure</param>
        /// <param name="reimbursementRuleTriggerUid">Gets the reimbursement rule trigger uid</param>
        /// <returns>Returns true or false</returns>
        string Process(VisitProcedure visitProcedure, out Guid reimbursementRuleTriggerUid, out bool diagnosisRule, out List<OrderedItem<IDiagnosis>> diagnosisList);

        /// <summary>
        /// Save the reimbursement rule status
        /// </summary>
        void SaveReimbursementRuleStatus();

        #endregion
    }
}
