/*
 * Declares retrieval of portal files for a given connection mode. Directory list responses are
 * processed one at a time or as an array, each call reporting success as a bool, and files are
 * fetched or archived by a string id.
 */
using cyviRix.FrameworkBO.Services.Financials.Models;
using cyviRix.FrameworkBO.TransactionPortal;
using cyviRix.Prm.BusinessObject;

namespace cyviRix.FrameworkBO.Services.Financials.Interfaces
{
    public interface IEmedixdownloadedFilesService
    {
        bool ArchiveFile(EmedixTransactionPortalConnectionMode connectionMode, string ID);

        RequestFileResponse GetFile(EmedixTransactionPortalConnectionMode connectionMode, string fileId);

        bool ProcessDirectoryListResponse(EmedixTransactionPortalConnectionMode connectionMode, DirectoryListResponse response);

        bool ProcessDirectoryListResponses(EmedixTransactionPortalConnectionMode connectionMode, DirectoryListResponse[] responses);

        void RetrieveNonParsed(EmedixTransactionPortalConnectionMode connectionMode);

        /// <summary>
        /// The type argument is a TransactionPortalReturnTypeEnum, whose All and ALL are distinct
        /// values.
        /// </summary>
        bool RetrieveType(EmedixTransactionPortalConnectionMode connectionMode, TransactionPortalReturnTypeEnum type);
    }
}
