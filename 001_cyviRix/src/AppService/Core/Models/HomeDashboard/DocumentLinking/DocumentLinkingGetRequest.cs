/*
 * Request listing the folder type Guids to fetch.
 */
namespace AppService.Core.Models.HomeDashboard.DocumentLinking
{
    public class DocumentLinkingGetRequest
    {
        public System.Collections.Generic.List<System.Guid> FolderTypeIds { get; set; }
    }
}
