/*
 * Copies files of the return types listed in NonParsedFileTypes from the transaction portal into
 * downloaded-file records, then archives each one on the portal. RetrieveNonParsed walks those
 * types in order. RetrieveType asks for a directory listing for each type, and
 * ProcessDirectoryListResponses passes every entry to ProcessDirectoryListResponse. That method
 * fetches the content with GetFile, saves a record in its own object context and only then calls
 * ArchiveFile. Every portal call is blocked on with Wait, so files are handled one at a time in
 * listing order.
 */
using Ionic.Zip;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.Services.Financials.Interfaces;
using cyviRix.FrameworkBO.Services.Financials.Models;
using cyviRix.FrameworkBO.TransactionPortal;
using cyviRix.Prm.BusinessObject;
using System;
using System.Data.Common;
using System.Diagnostics.CodeAnalysis;

namespace EDI837Xmitter
{
    public class EmedixdownloadedFilesService : IEmedixdownloadedFilesService
    {
        private IAppServerDbContext _appServerDbContext;
        private IEmedixTransactionPortalService _emedixTransactionPortalService;
        private const string eMedixCreator = "eMEDIX";
        /// <summary>
        /// Created once per instance, so every record stored by one instance shares the same
        /// transfer session.
        /// </summary>
        private readonly Guid fileTransferSessionUid = Guid.NewGuid();

        public EmedixdownloadedFilesService(IEmedixTransactionPortalService emedixTransactionPortalService, IAppServerDbContext appServerDbContext)
        {
            _emedixTransactionPortalService = emedixTransactionPortalService;
            _appServerDbContext = appServerDbContext;
        }

        /// <summary>
        /// Leaves both dependencies null, so any call that reaches the portal or the database needs
        /// the other constructor.
        /// </summary>
        public EmedixdownloadedFilesService()
        {
            _emedixTransactionPortalService = null;
            _appServerDbContext = null;
        }

        /// <summary>
        /// the types of files emedix is sending that have no parser,
        /// which justifies storing these files as offlilne attachmen ts.
        /// </summary>
        private readonly TransactionPortalReturnTypeEnum[] NonParsedFileTypes = new TransactionPortalReturnTypeEnum[]
        {
            TransactionPortalReturnTypeEnum.Ftp999CmbCIAcknowledgment,
            TransactionPortalReturnTypeEnum.Ftp999Payer,
            TransactionPortalReturnTypeEnum.FtpAckResponseEdiStarAcknowledgmentWithModifications,
            TransactionPortalReturnTypeEnum.FtpAckNakEdiStarAcknowledgement,
            TransactionPortalReturnTypeEnum.Ftp835_B,
            TransactionPortalReturnTypeEnum.Ftp835_C,
            TransactionPortalReturnTypeEnum.FtpRejectNakAcknowledgmentReport,
            TransactionPortalReturnTypeEnum.Ftp835_D,
            TransactionPortalReturnTypeEnum.Ftp835_E,
            TransactionPortalReturnTypeEnum.Ftp835_F,
            TransactionPortalReturnTypeEnum.FtpMisTypeTranslationNakRejectionReport,
            TransactionPortalReturnTypeEnum.Ftp835_A,
            TransactionPortalReturnTypeEnum.Ftp835_G,
            TransactionPortalReturnTypeEnum.Ftp835_H,
            TransactionPortalReturnTypeEnum.Ftp835_I,
            TransactionPortalReturnTypeEnum.Ftp835_J,
            TransactionPortalReturnTypeEnum.FtpRejectedClaimNakReport,
            TransactionPortalReturnTypeEnum.FtpRejectedClaimNak999,
            TransactionPortalReturnTypeEnum.FtpAckSubmResponseAck999Response,
            TransactionPortalReturnTypeEnum.FtpRejectNakAcknowledgmentReport,
        };

        /// <summary>
        /// Archives the <paramref name="ID"/> file in the <paramref name="connectionMode"/> transaction portal.
        /// When the file is asynchronously archived, the file will not show up in the file type it is requested.
        /// </summary>
        /// <param name="connectionMode"></param>
        /// <param name="ID"></param>
        /// <returns>true if no errors occurred anywheere, false otherwise.</returns>
        public bool ArchiveFile(EmedixTransactionPortalConnectionMode connectionMode, string ID)
        {
            // A null or empty ID returns false without contacting the portal.
            if (string.IsNullOrEmpty(ID))
            {
                return false;
            }

            var request = new ArchiveFileRequest()
            {
                FileId = ID
            };

            var task = _emedixTransactionPortalService.ArchiveFileAsync(connectionMode, request);
            //Emedix does not support executing synchronous web service calls.,
            //so it is necessary to convert it into synchronous call to assure
            //serial execution over the same web service tunnel.
            task.Wait();
            // A faulted task makes Wait throw an AggregateException, so failures surface either as
            // that exception or as a false Success.
            return task.Result.Success;
        }

        public RequestFileResponse GetFile( EmedixTransactionPortalConnectionMode connectionMode,
                               string fileId)
        {
            var request = new RequestFileRequest()
            {
                FileId = fileId
            };

            var task = _emedixTransactionPortalService.RequestFileAsync(connectionMode, request);
            // A missing task is treated the same way as a failed fetch.
            if (task == null)
                return null;

            task.Wait();
            // Collapsing an unsuccessful response to null lets callers test a single condition
            // before reading FileContent.
            if (!task.Result.Success)
            {
                return null;
            }

            return task.Result;
        }

        public bool ProcessDirectoryListResponse(EmedixTransactionPortalConnectionMode connectionMode, DirectoryListResponse response)
        {
            // If the content cannot be fetched, nothing is stored and the file is not archived, so
            // it stays listed on the portal.
            var r = GetFile(connectionMode, response.FileID);
            if (r == null)
            {
                return false;
            }
            // Each file gets its own object context, which is disposed after its single save.
            using (var oc = _appServerDbContext.GetDefaultObjectContext("EmedixRequestResponsesService.ConsumeResponse"))
            {
                var d999 = new downloadedFilesFactory(oc).CreateObject();
                d999.type = response.FileType;
                d999.name = response.FileName;
                // Crc holds the byte length of the content, not a checksum; for example, 2048
                // bytes of content stores 2048.
                d999.Crc = r.FileContent.Length;
                d999.fileImage = r.FileContent;
                d999.creator = eMedixCreator;
                d999.fileTransferSessionUid = fileTransferSessionUid;
                // If FileDate cannot be parsed, date stays DateTime.MinValue, and that value is
                // stored as the creation time.
                DateTime.TryParse(response.FileDate, out var date);
                d999.CreateDateTime = date;
                d999.Archived = false;
                // The record is saved once, after every field is set. If SaveChanges throws,
                // ArchiveFile is never reached.
                oc.SaveChanges();
            }
            // Archiving comes after the save, so a false result can mean the file was stored but
            // remains on the portal.
            return ArchiveFile(connectionMode, response.FileID);
        }

        public bool ProcessDirectoryListResponses(EmedixTransactionPortalConnectionMode connectionMode, DirectoryListResponse[] responses)
        {
            // A null listing returns false, while an empty array returns true having done nothing.
            if (responses == null)
            {
                return false;
            }
            foreach (var response in responses)
            {
                // The per-file result is ignored, so one failed file does not stop the rest.
                ProcessDirectoryListResponse(connectionMode, response);
            }
            return true;
        }

        /// <summary>
        /// retrieves the types of files emedix is sending that have no parser,
        /// which justifies storing these files as offlilne attachmen ts.
        /// </summary>
        /// <param name="connectionMode"></param>
        public virtual void RetrieveNonParsed(EmedixTransactionPortalConnectionMode connectionMode)
        {
            // Results of RetrieveType are discarded, so a failed listing for one type moves on to
            // the next type.
            foreach (var type in NonParsedFileTypes)
            {
                RetrieveType(connectionMode, type);
            }
        }

        public virtual bool RetrieveType(EmedixTransactionPortalConnectionMode connectionMode, TransactionPortalReturnTypeEnum type)
        {
            var request = new RequestDirectoryListRequest
            {
                TransactionPortalReturnType = type
            };
            var task = _emedixTransactionPortalService.RequestDirectoryListAsync(connectionMode, request);
            // Waiting here makes the listing finish before any of its files are fetched.
            task.Wait();
            if (!task.Result.Success)
                return false;

            // Returns true once the listing succeeded, whatever happens to the individual files.
            ProcessDirectoryListResponses(connectionMode, task.Result.DirectoryListResponses);
            return true;
        }
    }
}
