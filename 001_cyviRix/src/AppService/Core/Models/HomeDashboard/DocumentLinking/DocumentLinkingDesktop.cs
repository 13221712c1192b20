/*
 * Names one document linking folder type by Guid.
 */
using System;

namespace AppService.Core.Models.HomeDashboard.DocumentLinking
{
    public class DocumentLinkingDesktop
    {
        public Guid DocumentLinkingFolderTypeUid { get; set; }
    }
}
