/*
 * A document linking folder type Guid paired with its folder name.
 */
using System;

namespace AppService.Core.Models.HomeDashboard.DocumentLinking
{
    public class DocumentLinkingFolderDetailDto
    {
        public Guid DocumentLinkingFolderTypeId { get; set; }
        public string FolderName { get; set; }
    }
}
