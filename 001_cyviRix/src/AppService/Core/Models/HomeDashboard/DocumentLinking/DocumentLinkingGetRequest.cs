namespace AppService.Core.Models.HomeDashboard.DocumentLinking
{
    public class DocumentLinkingGetRequest
    {
        public object FolderTypeIds { get; set; }
    }
}
