using cyviRix.Framework.CustomAttributes;
using static cyviRix.FrameworkBO.BatchProcessHandlers.BatchProcessService;
using cyviRix.Prm.BusinessObject;
using System;

namespace cyviRix.FrameworkBO.Interfaces.ClientEndpoints
{
    /// <summary>
    /// Provides a WCF service interface to the BatchProcess service to do various tasks, such as viewing, filtering, and processing
    /// current BatchProcesses. This interface defines the available callable functions.
    /// </summary>
    [WcfDependencyInjection]
    public interface IBatchProcessClientEndpoint
    {
        /// <summary>
        /// Starts running the "Generate Summary" method in another thread. The status can be obtained from the "GenerateDetailPercent" function.
        /// </summary>
        /// <param name="batchProcessUid">The BatchProcess UID to "Generate Summary" on.</param>
        /// <param name="userUid">The user UID that is performing the action.</param>
        void GenerateSummary(Guid batchProcessUid, Guid userUid);

        /// <summary>
        /// Starts running the "Generate Detail" method in another thread. The status can be obtained from the "GenerateDetailPercent" function.
        /// </summary>
        /// <param name="batchProcessUid">The BatchProcess UID to "Generate Detail" on.</param>
        void GenerateDetail(Guid batchProcessUid);

        /// <summary>
        /// Returns true whether or not the given BatchProcessType can be newly created and processed, otherwise false
        /// if it is already being processed, or is not found.
        /// </summary>
        /// <param name="batchProcessTypeUid">The BatchProcessType to check on.</param>
        /// <returns>Whether or not the given BatchProcessType can be newly created and processed.</returns>
        bool CanCreateNew(Guid batchProcessTypeUid);

        /// <summary>
        /// Returns the current status on an existing BatchProcess. If the BatchProcess is being processed, a percentage will also be returned.
        /// </summary>
        /// <param name="batchProcessUid">The BatchProcess to check on.</param>
        /// <returns>The running status of the BatchProcess.</returns>
        BatchProcessServiceRunningStatus GetGenerateDetailPercent(Guid batchProcessUid);

        /// <summary>
        /// Cancels the processing for the currently running batch process
        /// </summary>
        /// <param name="batchProcessUid">The currently running batch process.</param>
        void Cancel(Guid batchProcessUid);
        
        /// <summary>
        /// Returns the current status paired with an optional warning message on an existing BatchProcess.
        /// If the BatchProcess is being processed, a percentage will also be returned.
        /// </summary>
        /// <param name="batchProcessUid">The BatchProcess to check on.</param>
        /// <returns>The running status paired with an optional warning message of the BatchProcess.</returns>
        RunningStatuses GetRunningStatus(Guid batchProcessUid);

        /// <summary>
        /// Returns the running application server for the given batchprocess uid, or an empty string if not currently running.
        /// </summary>
        /// <param name="batchProcessUid">The BatchProccessUid to check on.</param>
        /// <returns>The running application server for the given batchprocess uid.</returns>
        string GetRunningApplicationServer(Guid batchProcessUid);

        /// <summary>
        /// Deletes the batch process with the given UID.
        /// </summary>
        /// <param name="batchProcessUid">The batch process UID to delete.</param>
        /// <param name="userUid">The user UID that is performing the action.</param>
        /// <param name="workstationName">The workstation name where the action is being performing.</param>
        void DeleteBatchProcess(Guid batchProcessUid, Guid userUid, string workstationName);

        /// <summary>
        /// Resets the batch process so it can perform its job again if it was locked up and cancelled.
        /// </summary>
        /// <param name="batchProcessUid">The batch process UID to reset.</param>
        void ResetBatchProcess(Guid batchProcessUid);

        /// <summary>
        /// Returns the preview of what would happen after the "GenerateSummary" method was run.
        /// </summary>
        /// <param name="batchProcessTypeUid">The BatchProcessType UID to generate the preview on.</param>
        /// <param name="parametersAsXml">The BatchProcessType parameters in xml format.</param>
        /// <param name="userUid">The user UID that is performing the action.</param>
        /// <returns>The preview of what would happen after the "GenerateSummary" method was run.</returns>
        BatchProcessPreviewSummaryResult PreviewGenerateSummary(Guid batchProcessTypeUid, string parametersAsXml, Guid userUid);
    }
}
