using AppService.Frameworks.Validation;
using cyviRix.FrameworkBO.Services.Cdsm.Models;
using Neo.Core;
using System.Threading.Tasks;

namespace cyviRix.FrameworkBO.Interfaces.Cdsm
{
    /// <summary>
    /// Interface for handling CDSM code and report (external requests) operations.
    /// </summary>
    public interface ICdsmCodeRequestProxy
    {
        /// <summary>
        /// Retrieves lab codes from the CDSM server asynchronously.
        /// </summary>
        /// <param name="objectContext">The object context used for the CDSM connection.</param>
        /// <returns>A collection of CDSM procedures.</returns>
        Task<CommandResult<CdsmProcedures>> GetLabCodesAsync(ObjectContext objectContext);

        /// <summary>
        /// Get the URI for opening the CDSM web-based UI asynchronously.
        /// </summary>
        /// <param name="objectContext">The object context.</param>
        /// <param name="request">The request parameters for opening the UI.</param>
        /// <returns>The full URI to the CDSM web UI, or null if the URI is not available.</returns>
        Task<CommandResult<CdsmOpenUiResponse>> OpenUiAsync(ObjectContext objectContext, CdsmOpenUiRequest request);

        /// <summary>
        /// Get a list of lab reports from the CDSM server asynchronously.
        /// </summary>
        /// <param name="objectContext">The object context.</param>
        /// <param name="request">The request parameters for retrieving the report list.</param>
        /// <returns>The list of reports from the CDSM server if available.</returns>
        Task<CommandResult<CdsmReports>> GetLabReportsAsync(ObjectContext objectContext, CdsmGetReportsRequest request);
    }
}
