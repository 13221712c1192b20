/*
 * Loads document linking desktops through a stored query. It passes the requested folder type IDs
 * as one semicolon-joined string, a flag that asks for every folder when no IDs were given, and a
 * fixed lock value.
 */
using AppService.Core.Models.HomeDashboard.DocumentLinking;
using cyviRix.FrameworkBO.Interfaces.HomeDashboard.DocumentLinking;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace cyviRix.FrameworkBO.HomeDashboard.DocumentLinking
{
    public class HdGetDocumentLinkingFolders : IHdGetDocumentLinkingFolders
    {
        private const int LockExistenceTime = 135;

        public async Task<System.Collections.Generic.List<DocumentLinkingDesktop>> GetDocumentLinkingDesktopAsync(
            IObjectContextAsync objectContext, DocumentLinkingGetRequest request)
        {
            // FolderTypeIds must not be null, since ToList throws on null.
            var folderUids = request.FolderTypeIds.ToList();

            var desktops = await objectContext.GetObjectsAsync<DocumentLinkingDesktop>(
                "LoadDocumentLinkingDesktop",
                "@documentLinkingFolderTypeUids", FolderUids(folderUids),
                "@allFolders", LoadAllFolders(folderUids),
                "@LockExistenceTime", LockExistenceTime
            );

            return desktops.ToList();
        }

        private int LoadAllFolders(IReadOnlyCollection<Guid> folderTypeIds)
        {
            // Returns 1, meaning all folders, for an empty list, and 0 when IDs are given; for
            // example, two IDs give 0.
            return folderTypeIds is {Count: > 0}
                ? 0
                : 1;
        }

        private string FolderUids(IReadOnlyCollection<Guid> folderTypeIds)
        {
            // Two IDs give "id1;id2" in the default Guid format; an empty list gives null, which
            // goes with the all-folders flag.
            return folderTypeIds is {Count: > 0}
                ? string.Join(";", folderTypeIds)
                : null;
        }
    }
}
