using AppService.Core.Models.HomeDashboard.DocumentLinking;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace cyviRix.FrameworkBO.Interfaces.HomeDashboard.DocumentLinking
{
    /// <summary>
    /// Takes the async context interface rather than ObjectContext, so it can be awaited.
    /// </summary>
    public interface IHdGetDocumentLinkingFolders
    {
        /// <summary>
        /// Retrieve the folders from the object context
        /// </summary>
        /// <param name="objectContext">the context</param>
        /// <param name="request">the request</param>
        /// <returns>the list of folders</returns>
        Task<List<DocumentLinkingDesktop>> GetDocumentLinkingDesktopAsync(IObjectContextAsync objectContext, DocumentLinkingGetRequest request);
    }
}
