using Neo.Core;
using System;
using cyviRix.FrameworkBO.DravaTo.Models;
using cyviRix.FrameworkBO.InteliChart.Models;
using cyviRix.Prm.BusinessObject;

namespace cyviRix.FrameworkBO.InteliChart.Polling
{
    /// <summary>
    /// handling the decision of accepting and rejecting the demographics poll cloud update 
    /// </summary>
    public interface IInteliChartDemographicsPollAcknowledgmentService
    {
        /// <summary>
        /// rejecting the demographics poll cloud update
        /// </summary>
        /// <param name="objectContext">current object context/transaction</param>
        /// <param name="demographicsUpdate">intelichart submitted information</param>
        /// <param name="diagnosticDetails"></param>
        void Reject(ObjectContext objectContext, DemographicsUpdateDto demographicsUpdate, DiagnosticDetails diagnosticDetails);

        /// <summary>
        /// accepting  demographics poll cloud update
        /// </summary>
        /// <param name="objectContext">current object context/transaction</param>
        /// <param name="demographicsUpdate">intelichart submitted information</param>
        /// <param name="diagnosticDetails"></param>
        void Accept(ObjectContext objectContext, DemographicsUpdateDto demographicsUpdate, DiagnosticDetails diagnosticDetails);
        /// <summary>
        /// Builds payload parameters from the identifier of the changed object.
        /// </summary>
        IcTransactedIdentifierParameters CreateIcTransactedIdentifierParameters(Guid foreignObjectUid);
    }
}
