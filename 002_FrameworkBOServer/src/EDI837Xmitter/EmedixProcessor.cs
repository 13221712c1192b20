using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.Services.Financials.Interfaces;
using cyviRix.FrameworkBO.Services.Financials.Models;
using cyviRix.FrameworkBO.TransactionPortal;
using cyviRix.Prm.BusinessObject;
using Ionic.Zip;
using Neo.Core;
using System;
using System.Diagnostics.CodeAnalysis;

namespace EDI837Xmitter
{
    /// <summary>
    /// Runs a full clearinghouse pass: 999 acknowledgements first, then queued request responses,
    /// then unparsed file types.
    /// </summary>
    public class EmedixProcessor : IEmedixProcessor
    {
        private IEmedixTransactionPortalService _emedixTransactionPortalService;
        private IEmedixRequestResponsesService _emedixRequestResponsesService;
        private IEmedixdownloadedFilesService _emedixdownloadedFilesService;
        private IAppServerDbContext _appServerDbContext;
        #region "constructor"
        public EmedixProcessor(IEmedixTransactionPortalService emedixTransactionPortalService, 
                               IEmedixRequestResponsesService requestResponsesService,
                               IEmedixdownloadedFilesService emedixdownloadedFilesService,
                               IAppServerDbContext appServerDbContext)
        {
            _emedixTransactionPortalService = emedixTransactionPortalService;
            _emedixRequestResponsesService = requestResponsesService;
            _emedixdownloadedFilesService = emedixdownloadedFilesService;
            _appServerDbContext = appServerDbContext;
        }
        #endregion

        public void Process(string XmitterConnectionString, Guid claimClearinghouseUid, IPracticeInsightReportParser reportprocessor)
        {
            // 999 files are handled before the other consumers run on the same clearinghouse
            // connection.
            Process999Files(XmitterConnectionString, claimClearinghouseUid, reportprocessor);
            var connectionMode = new EmedixTransactionPortalConnectionMode
            {
                Type = EmedixTransactionPortalConnectionModeTypeEnum.ClaimClearingHouse,
                Uid = claimClearinghouseUid
            };

            // Consumes pending request responses with the value 25 passed to ConsumeAll.
            _emedixRequestResponsesService.ConsumeAll(connectionMode, 25);
            _emedixdownloadedFilesService.RetrieveNonParsed(connectionMode);
        }

        #region "requests"
        public RequestFileResponse GetFile(Guid emedixClaimClearinghouseUid,
                                          string ID)
        {
            var request = new RequestFileRequest()
            {
                FileId = ID
            };
            var connectionMode = new EmedixTransactionPortalConnectionMode
            {
                Type = EmedixTransactionPortalConnectionModeTypeEnum.ClaimClearingHouse,
                Uid = emedixClaimClearinghouseUid
            };
            // Wait blocks until the download finishes; a faulted task throws here.
            var task = _emedixTransactionPortalService.RequestFileAsync(connectionMode, request);
            task.Wait();
            if (!task.Result.Success)
            {
                return null;
            }

            return task.Result;

        }
        /// <summary>
        /// Converts the text to a DateTime, appending its time component to the current date.
        /// </summary>
        /// <param name="fileDate">string representation of the upload date of the file.</param>
        /// <returns>if the operation fails, Now is returned</returns>
        public static DateTime GetFileDateAsNowTime(string fileDate)
        {
            // The best result is to have the real file date plus the current time. Can't have the exact utc time.
            if (DateTime.TryParse(fileDate, out var result))
            {
                // Keeps the date from the file and the clock time from now, e.g. file date 3/2
                // with now at 14:05:09 gives 3/2 14:05:09 local.
                var now = DateTime.Now;
                return new DateTime(result.Year, result.Month, result.Day, now.Hour, now.Minute, now.Second, now.Millisecond, now.Kind);
            }
            // Unparsable input falls back to the full current time.
            return DateTime.Now;
        }

        public Guid StoreFile(Guid emedixClaimClearinghouseUid,
                               DirectoryListResponse fileItem,
                               Guid fileTransferSessionUID,
                               ObjectContext oc)

        {
            // A failed download returns Guid.Empty and stores nothing.
            var r = GetFile(emedixClaimClearinghouseUid, fileItem.FileID);
            if (r == null)
            {
                return Guid.Empty;
            }
            var factory = new downloadedFilesFactory(oc);
            // Prevent duplicates from being uploaded. There may be two of the same files in different batches.
            var d999Exists = factory.FindFirst("name LIKE {0}", $"{fileItem.FileName}%");
            // Duplicate names return Guid.Empty, so callers cannot tell a duplicate from a failed
            // download.
            if (d999Exists != null)
            {
                return Guid.Empty;
            }

            // NOTE: DO NOT save tthedownloadedFiles object before populating it with data and then attempting to 
            // save it again because there is a gotcha under ObjectContext.SaveChanges() which will cause it 
            // to attempt to insert it into the database a second time.  Since some data remains in the update
            // list, it has to be cleaned out or they will be two lines of data that are the same in the downloadedFiles  
            // table and also two copies inserted into the patient communications coversheet for the document
            var d999 = factory.CreateObject();
            d999.type = fileItem.FileType;
            // The stored name is name, id and type joined by spaces, so the LIKE prefix on the
            // bare file name still finds it.
            d999.name = CalculateFileName(fileItem);
            d999.Crc = r.FileContent.Length;
            d999.fileImage = r.FileContent;
            d999.creator = "eMEDIX";
            d999.fileTransferSessionUid = fileTransferSessionUID;
            // Unlike the static variant, this stamps the current clock time onto the file date.
            d999.CreateDateTime = GetFileDateAsNowTime(fileItem.FileDate);
            d999.Archived = false;
            oc.SaveChanges();
            //Do not archive the file now, because ConsumeAll method above is working asynchronously, and we want
            //to be sure what the file is consumed by the relevant service.
            
            return d999.downloadedFileUid;
        }
        
        /// <summary>
        /// override for use in testing, this one is used by the parsed files (999 csof course)
        /// </summary>
        public static Guid StoreFileInDownloadedFiles(byte[] fileContent,
                         string fileName,
                         string fileDate,
                         string fileType,
                         Guid fileTransferSessionUID,
                         ObjectContext oc)
        {
            // Static variant used by the parsed 999 path; stores the file name unchanged and the
            // raw parsed date.
            var factory = new downloadedFilesFactory(oc);
            // Prevent duplicates from being uploaded. There may be two of the same files in different batches.
            var d999Exists = factory.FindFirst("name LIKE {0}", $"{fileName}%");
            // Any existing row whose name starts with this file name counts as a duplicate.
            if (d999Exists != null)
            {
                return Guid.Empty;
            }
            // NOTE: DO NOT save tthedownloadedFiles object before populating it with data and then attempting to 
            // save it again because there is a gotcha under ObjectContext.SaveChanges() which will cause it 
            // to attempt to insert it into the database a second time.  Since some data remains in the update
            // list, it has to be cleaned out or they will be two lines of data that are the same in the downloadedFiles  
            // table and also two copies inserted into the patient communications coversheet for the document
            var d999 = factory.CreateObject();
            d999.type = fileType;
            d999.name = fileName;
            d999.Crc = fileContent.Length;
            d999.fileImage = fileContent;
            d999.creator = "eMEDIX";
            d999.fileTransferSessionUid = fileTransferSessionUID;
            // An unparsable date leaves DateTime.MinValue as the create time.
            DateTime.TryParse(fileDate, out var date);
            d999.CreateDateTime = date;
            d999.Archived = false;
            oc.SaveChanges();
            //Do not archive the file now, because ConsumeAll method above is working asynchronously, and we want
            //to be sure what the file is consumed by the relevant service.

            return d999.downloadedFileUid;

        }
        public System.Threading.Tasks.Task<ArchiveFileResponse> ArchiveFile(
                          Guid emedixClaimClearinghouseUid,
                          string ID)
        {
            // Returns a null task, not a failed one, for an empty id, so callers must check for
            // null before waiting.
            if (string.IsNullOrEmpty(ID))
            {
                return null;
            }

            var request = new ArchiveFileRequest()
            {
                FileId = ID
            };

            var connectionMode = new EmedixTransactionPortalConnectionMode
            {
                Type = EmedixTransactionPortalConnectionModeTypeEnum.ClaimClearingHouse,
                Uid = emedixClaimClearinghouseUid
            };

            return _emedixTransactionPortalService.ArchiveFileAsync(connectionMode, request);
        }

        #endregion



        #region "reports"
        public int Process999Files(string xmitterConnectionString, Guid claimClearinghouseUid, IPracticeInsightReportParser reportprocessor)
        {
            // Counts successfully archived files, plus one added after the loop.
            int ret = 0;
            var request = new RequestDirectoryListRequest
            {
                TransactionPortalReturnType = TransactionPortalReturnTypeEnum.FtpResponseAck999
            };
            var connectionMode = new EmedixTransactionPortalConnectionMode
            {
                Type = EmedixTransactionPortalConnectionModeTypeEnum.ClaimClearingHouse,
                Uid = claimClearinghouseUid
            };
            var task = _emedixTransactionPortalService.RequestDirectoryListAsync(connectionMode, request);
            task.Wait();
            if (!task.Result.Success)
            {
                return ret;
            }

            var desc = task.Result.DirectoryListResponses;

            // Null or empty listings return 0 without creating a session.
            if (desc == null || desc.Length == 0)
            {
                return ret;
            }

            // One session id groups every file from this listing.
            var fileTransferSessionUID = Guid.NewGuid();
            foreach (var fileItem in desc)
            {
                //Each file from Emedix as a response for the last submitted claims should be successfully consumed,
                //because at this point we want to automatically adjust the claim statuses and remove it from the Financials Dashboard collection.
                //We are successfully archive file on Emedix portal only in case of success consuming, but not at this point because of the asynchronous task RequestDirectoryListAsync
                //which can return finish before consuming is finished.
                using (var oc = _appServerDbContext.GetDefaultObjectContext("EDI837Xmitter.Xmitter.StoreFile"))
                {
                    
                    //Store it to the downloaded files database where it can be used by emedix processor.cs
                    var storedFileUid = StoreFile(claimClearinghouseUid, fileItem, fileTransferSessionUID, oc);

                    var ackFileName = CalculateFileName(fileItem);
                    //also store the 999 in Practice insights (as downloaded files)
                    if (string.IsNullOrEmpty(reportprocessor.ParseReportFile(ackFileName, claimClearinghouseUid, storedFileUid, oc)))
                    {
                        continue;
                    }
                    
                    //NOTE: Consuming this file can fail, but still not important for further workflow, because we can expect that we will
                    //have a response from Emedix if accepting claim was success on MultiplanEp
                    var archiveFileTask = ArchiveFile(claimClearinghouseUid, fileItem.FileID);
                    if (archiveFileTask == null)
                        continue;
                    // Archiving is waited per file so calls run serially over the same connection.
                    archiveFileTask.Wait();
                    if (archiveFileTask.Result.Success)
                    {
                        ret++;
                    }
                    // Runs whether or not archiving succeeded, committing any parser changes in
                    // this context.
                    oc.SaveChanges();
                }
            }
            // Reached whenever the listing was non-empty, so the result is archived files plus
            // one.
            ret++;
            return ret;
        }

        public string CalculateFileName(DirectoryListResponse fileItem)
        {
            // A null item yields an empty name rather than throwing.
            if (fileItem == null)
            {
                return "";
            }
            // Example: name "ack.txt", id "77", type "999" gives "ack.txt 77 999".
            return fileItem.FileName + " " + fileItem.FileID + " " + fileItem.FileType;
        }
        #endregion
    }
}
