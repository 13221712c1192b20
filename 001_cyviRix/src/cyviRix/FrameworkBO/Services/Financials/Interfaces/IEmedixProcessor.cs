/*
 * Declares a processor keyed by claim clearinghouse Guid that runs a pass with a report parser
 * supplied by the caller, and fetches, stores, names and archives files. A separate proxy
 * interface exposes only the Process entry point, with the same parameters.
 */
using cyviRix.FrameworkBO.Services.Financials.Models;
using cyviRix.FrameworkBO.TransactionPortal;
using System;
using System.Threading.Tasks;

namespace cyviRix.FrameworkBO.Services.Financials.Interfaces
{
    public interface IEmedixProcessor
    {
        void Process(String XmitterConnectionString, Guid claimClearinghouseUid, IPracticeInsightReportParser reportprocessor);

        RequestFileResponse GetFile(Guid claimClearinghouseUid, string ID);

        Guid StoreFile(Guid claimClearinghouseUid, DirectoryListResponse fileItem, Guid fileTransferSessionUID, Neo.Core.ObjectContext oc);

        string CalculateFileName(DirectoryListResponse fileItem);

        /// <summary>
        /// This is the only asynchronous member, so callers await the archive result.
        /// </summary>
        Task<ArchiveFileResponse> ArchiveFile(Guid claimClearinghouseUid, string ID);
    }

    public interface IEmedixProcessorProxy
    {
        void Process(string XmitterConnectionString, Guid ClaimClearinghouseUid, IPracticeInsightReportParser reportprocessor);
    }
}
