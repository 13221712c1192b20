/*
 * Returns document linking folders as a list sorted by name. GetFoldersAsync loads desktop rows
 * through the injected folder loader. CreateResponse maps each row to a folder detail DTO with the
 * injected mapper and orders the result by folder name. A null result from the loader becomes a
 * failure with a fixed message.
 */
using AppService.Core.Models.HomeDashboard.DocumentLinking;
using AppService.Frameworks.Core.Mappers;
using AppService.Frameworks.Validation;
using cyviRix.FrameworkBO.Interfaces.HomeDashboard.DocumentLinking;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace cyviRix.FrameworkBO.HomeDashboard.DocumentLinking
{
    public class HdDocumentLinkingService : IHdDocumentLinkingService
    {
        private readonly IHdGetDocumentLinkingFolders _hdGetDocumentLinkingFolders;

        private readonly IAutoTypeMapper<DocumentLinkingDesktop, DocumentLinkingFolderDetailDto>
            _documentLinkingFolderDetailDtoMapper;

        public HdDocumentLinkingService(IHdGetDocumentLinkingFolders hdGetDocumentLinkingFolders,
            IAutoTypeMapper<DocumentLinkingDesktop, DocumentLinkingFolderDetailDto>
                documentLinkingFolderDetailDtoMapper)
        {
            _hdGetDocumentLinkingFolders = hdGetDocumentLinkingFolders;
            _documentLinkingFolderDetailDtoMapper = documentLinkingFolderDetailDtoMapper;
        }

        public async Task<CommandResult<DocumentLinkingFoldersDto>> GetFoldersAsync(ObjectContext objectContext,
            DocumentLinkingGetRequest request)
        {
            var desktops = await _hdGetDocumentLinkingFolders.GetDocumentLinkingDesktopAsync(
                objectContext, request
            );

            // An empty desktop list is not null, so it still succeeds with no folders; only a null
            // result fails.
            return desktops != null
                ? CreateResponse(desktops)
                : CommandResult.Failure<DocumentLinkingFoldersDto>("Unable to get Document Linking Folder Summary.");
        }


        private DocumentLinkingFoldersDto CreateResponse(
            System.Collections.Generic.IEnumerable<DocumentLinkingDesktop> desktops)
        {
            // OrderBy is stable and uses the default string comparer, so folders with equal names
            // keep the loader's order.
            var folders = desktops.Select(desktop => _documentLinkingFolderDetailDtoMapper.Map(desktop))
                .OrderBy(d => d.FolderName)
                .ToList();

            return new DocumentLinkingFoldersDto {Folders = folders};
        }
    }
}
