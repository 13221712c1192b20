/*
 * Wraps the folders as a single untyped object.
 */
namespace AppService.Core.Models.HomeDashboard.DocumentLinking
{
    public class DocumentLinkingFoldersDto
    {
        public object Folders { get; set; }
    }
}
