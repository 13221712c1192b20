using AppService.Core.Models.HomeDashboard.DocumentLinking;
using AppService.Frameworks.Validation;
using Neo.Core;
using System.Threading.Tasks;

namespace cyviRix.FrameworkBO.Interfaces.HomeDashboard.DocumentLinking
{
    /// <summary>
    /// Interface for the document linking service called from the homedashboard
    /// </summary>
    public interface IHdDocumentLinkingService
    {
        /// <summary>
        /// Async implementation to retrieve the folders
        /// </summary>
        /// <returns>list of folders - grouped under Child and Parent folders</returns>
        Task<CommandResult<DocumentLinkingFoldersDto>> GetFoldersAsync(ObjectContext objectContext, DocumentLinkingGetRequest request);
    }
}
