using AppService.Frameworks.Validation;
using Neo.Core;
using System.Threading.Tasks;

namespace cyviRix.FrameworkBO.Interfaces.Cdsm
{
    /// <summary>
    /// Interface for handling CDSM code operations.
    /// </summary>
    public interface ICdsmCodesDownloadService
    {
        /// <summary>
        /// Downloads the latest codes from the CDSM server to the local repository.
        /// </summary>
        /// <param name="objectContext">The object context.</param>
        /// <returns>True if the download is a success.</returns>
        Task<CommandResult<bool>> DownloadLatestCodesAsync(ObjectContext objectContext);
    }
}
