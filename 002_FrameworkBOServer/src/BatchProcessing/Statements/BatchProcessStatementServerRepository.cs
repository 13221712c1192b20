/*
 * Serves batch-process statement requests: it finds unviewed portal statements and groups them
 * into one submit request per batch, submits a batch's details and returns the refreshed view, and
 * builds that view with its button flags. SubmitStatements hands the send to
 * statementBatchActions, records the selection on its own context and saves, then calls the public
 * GetStatementDetails. That method opens a fresh context. The view joins the batch's
 * ViewBatchProcess row with the LoadBatchProcessDetailStatements rows, and
 * emailDependencyStatusLookupService decides whether paperless statements are blocked in that
 * load. Public methods open and dispose their own contexts.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using Neo.Core;
using Neo.Framework;
using AppService.Core.Models.BatchProcess;
using AppService.Frameworks.Core.Extensions;
using AppService.Frameworks.Validation;
using cyviRix.Prm.BusinessObject;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.ServerLogging.BatchProcessLogging;
using cyviRix.Framework.Interfaces;
using cyviRix.FrameworkBO.Repositories.Interfaces;
using cyviRix.FrameworkBO.Services.Notifications.Interfaces;
using cyviRix.FrameworkBO.Services.Notifications.Models;
using log4net;
using cyviRix.FrameworkBO.Util.BatchProcessing.BatchProcessLogging;

namespace FrameworkBO.Server.BatchProcessing.Statements
{
    public class BatchProcessStatementServerRepository : IBatchProcessStatementServerRepository
    {
        /// <summary>
        /// Supplies the ObjectContexts the public methods open, and the DBContext handed to the
        /// batch logger setup.
        /// </summary>
        private readonly IAppServerDbContext dbContextProvider;
        /// <summary>
        /// Performs the electronic submit and records which batch details are selected.
        /// </summary>
        private readonly IStatementBatchActions statementBatchActions;
        /// <summary>
        /// Answers whether e-statement sending is enabled, which decides ShowButtonSubmit.
        /// </summary>
        private readonly IElectronicStatementRepository electronicStatementRepository;
        /// <summary>
        /// Decides whether paperless statements are blocked when detail rows are loaded.
        /// </summary>
        private readonly IEmailDependencyStatusLookupService emailDependencyStatusLookupService;

        public BatchProcessStatementServerRepository(IAppServerDbContext dbContextProvider,
            IStatementBatchActions statementBatchActions,
            IElectronicStatementRepository electronicStatementRepository,
            IEmailDependencyStatusLookupService emailDependencyStatusLookupService)
        {
            this.dbContextProvider = dbContextProvider;
            this.statementBatchActions = statementBatchActions;
            this.electronicStatementRepository = electronicStatementRepository;
            this.emailDependencyStatusLookupService = emailDependencyStatusLookupService;
        }

        /// <summary>
        /// Builds one submit request per batch process from statement details that are ready to
        /// send, have no FirstViewed value and are dated inside the request's window. Each
        /// resulting SubmitDto has the shape SubmitStatements takes.
        /// </summary>
        public CommandResult<BatchProcessGetUnviewedPortalStatementsResponseDto> GetPortalStatmentsUnviewed(BatchProcessGetUnviewedPortalStatementsRequestDto request, ILog log)
        {
            log.Debug($"GetPortalStatmentsUnviewed - Start");
            // Maps BatchProcessUid to the detail uids found for it, so details from the same batch
            // end up in one submit request.
            var batches = new Dictionary<Guid, List<Guid>>();

            using (ObjectContext objectContext = dbContextProvider.GetDefaultObjectContext("BatchProcessRepository.GetPortalStatmentsUnviewed"))
            {
                var batchProcessDetailFactory = new BatchProcessDetailFactory(objectContext);
                var statementBatchDetailFactory = new StatementBatchDetailFactory(objectContext);
                // Statement dates must fall strictly between now minus DaysToLookBack and now
                // minus DaysSinceStatementXmlGenerated. With 30 and 5, a statement dated 10 days
                // ago qualifies, while one dated 2 or 40 days ago does not.
                var statemenBatchDetails = statementBatchDetailFactory.Find("CompletionStatus = {0} AND FirstViewed = {1} AND StatementDate > {2} AND StatementDate < {3}", StatementBatchDetail.CompletionStatuss.ReadyToSend,
                    null,
                    DateTime.Now.AddDays(0 - request.DaysToLookBack),
                    DateTime.Now.AddDays(0 - request.DaysSinceStatementXmlGenerated)); 


                log.Debug($"GetPortalStatmentsUnviewed - Found {statemenBatchDetails.Count()} StatementBatchDetails To Consider");
                foreach (var statementBatchDetail in statemenBatchDetails)
                {
                    // The batch process detail is looked up by the statement detail's own uid, and
                    // that shared key ties a statement to its batch.
                    var batchProcessDetail = batchProcessDetailFactory
                        .Find("Uid = {0}", statementBatchDetail.StatementBatchDetailUid).FirstOrDefault();

                    // A statement whose batch process detail is gone is logged and left out
                    // instead of failing the whole scan.
                    if(batchProcessDetail == null)
                    {
                        log.Warn($"GetPortalStatmentsUnviewed - Skipping StatementBatchDetailUid {statementBatchDetail.StatementBatchDetailUid} - Batch no longer available");
                        continue;
                    }

                    // Example: details d1 and d2 under batch A and d3 under batch B give {A: [d1,
                    // d2], B: [d3]}, which becomes two submit requests.
                    if (!batches.ContainsKey(batchProcessDetail.BatchProcessUid))
                    {
                        batches.Add(batchProcessDetail.BatchProcessUid, new List<Guid>());
                    }
                    batches[batchProcessDetail.BatchProcessUid].Add(statementBatchDetail.StatementBatchDetailUid);                    
                }
            }

            var submitDtos = new List<BatchProcessStatementSubmitDto>();

            foreach(var batch in batches)
            {
                // Both portal-only flags are true and reach the submit command unchanged through
                // SubmitStatements.
                submitDtos.Add(new BatchProcessStatementSubmitDto()
                {
                    BatchProcessUid = batch.Key,
                    BatchProcessDetailUids = batch.Value,
                    IncludePortalOnly = true,
                    OverideIncludePortalOnlyInSubmit = true,                    
                });
            }

            log.Info($"GetPortalStatmentsUnviewed - Found {submitDtos.Count()} Batch Processes To Submit");

            // An empty scan still succeeds, with an empty SubmitDtos list.
            return CommandResult.Success(new BatchProcessGetUnviewedPortalStatementsResponseDto()
            {
                SubmitDtos = submitDtos
            });
        }

        // This should really just do the submit. But it currently backs the portal UI which retrieves details after submit. Turn off the 'getStatementDetails()' service to see the breakage
        public CommandResult<ViewBatchProcessStatementsDto> SubmitStatements(BatchProcessStatementSubmitDto batchProcessStatementSubmitDto, ILog log)
        {
            log.Debug($"SubmitStatements - Start");

            // Keeps this failure when no detail uids are given, so an empty list returns a failed
            // result with this message and nothing is submitted.
            ActionResult submitResult = new ActionResult() { IsSuccess = false, ResultMessage = "Invalid Call To SubmitStatements" };
            // Reuses the sequence when it already is an IList, otherwise copies it once so Count
            // can be read without enumerating again.
            var batchProcessDetailUids = batchProcessStatementSubmitDto.BatchProcessDetailUids as IList<Guid> ?? batchProcessStatementSubmitDto.BatchProcessDetailUids.ToList();
            log.Debug($"SubmitStatements - Provided {batchProcessDetailUids.Count()} processDetailUids");

            if (batchProcessDetailUids.Count > 0)
            {
                using (ObjectContext objectContext = dbContextProvider.GetDefaultObjectContext("BatchProcessRepository.SubmitStatements"))
                {
                    // No partner HL7 message is tied to this submit, so Guid.Empty fills that
                    // argument.
                    submitResult = statementBatchActions.SubmitToElectronicPayer(
                                                                batchProcessStatementSubmitDto.BatchProcessUid,
                                                                batchProcessDetailUids,
                                                                Guid.Empty,
                                                                batchProcessStatementSubmitDto.IncludePortalOnly,
                                                                batchProcessStatementSubmitDto.OverideIncludePortalOnlyInSubmit);
                    log.Debug($"SubmitStatements - SubmitToElectronicPayer IsSuccess: {submitResult.IsSuccess}");

                    // The selection is recorded only after a successful submit. The stored
                    // procedure call and SaveChanges both run on this context before it is
                    // disposed.
                    if (submitResult.IsSuccess)
                    {
                        // The owning BatchProcessUid for the selection is read from the first
                        // detail uid, not taken from the request.
                        SelectedBatchDetailsDto selectedBatchDetails = GetSelectedBatchDetailsDtoFromBatchProcessDetailUids(objectContext, batchProcessStatementSubmitDto.BatchProcessDetailUids.ToList());
                        SetSelectedBatchProcessDetail(objectContext, selectedBatchDetails);
                        objectContext.SaveChanges();
                    }
                }
            }

            CommandResult<ViewBatchProcessStatementsDto> response;

            // The view is rebuilt through the public GetStatementDetails, which opens its own
            // context after this one has been disposed.
            if (submitResult.IsSuccess)
            {
                response = GetStatementDetails(batchProcessStatementSubmitDto.BatchProcessUid);
            }
            else
            {
                // The failure carries the submit's ResultMessage, or the invalid-call text when
                // nothing was submitted.
                response = CommandResult.Failure<ViewBatchProcessStatementsDto>(submitResult.ResultMessage);

            }

            return response;
        }

        /// <summary>
        /// Loads a batch's header row and detail rows into the screen model. Header flags come from
        /// ViewBatchProcess, button flags from the private overload, and rows are mapped to DTOs.
        /// An unknown batch yields an empty Details list instead of an error, and exceptions are
        /// logged with the batch uid and rethrown.
        /// </summary>
        public CommandResult<ViewBatchProcessStatementsDto> GetStatementDetails(Guid batchProcessUid)
        {
            // Runs before any BatchProcessLogger.Current call in this method.
            Log4NetBatchProcessLogger.CreateWithLoggingLevel(this.dbContextProvider.DBContext, "BatchProcessLogging");
            using (ObjectContext objectContext = dbContextProvider.GetDefaultObjectContext("BatchProcessRepository.GetStatementDetails"))
            {
                try
                {
                    ViewBatchProcess viewBatchProcess = FindViewBatchProcess(objectContext, batchProcessUid);
                    if (viewBatchProcess == null)
                    {
                        var noDetailsFound = new ViewBatchProcessStatementsDto()
                        {
                            Details = new List<ViewBatchProcessDetailStatementsDto>()
                        };
                        return noDetailsFound;
                    }
                    var generationComplete = IsGenerationComplete(viewBatchProcess);
                    // Staging is true only when the batch's RunMode is Stage.
                    var staging = viewBatchProcess.RunMode == ViewBatchProcess.RunModes.Stage;

                    // Times only the detail load and mapping, and the elapsed time is logged with
                    // the row count.
                    var timer = new System.Diagnostics.Stopwatch();
                    timer.Start();

                    var statementDetails = GetStatementDetails(objectContext, batchProcessUid, out var enableSubmit, out var enablePrint, out var enableAcceptBatch, out var statementsByFinancialCenter);
                    ViewBatchProcessStatementsDto result = new ViewBatchProcessStatementsDto()
                    {
                        ShowFinancialCenterSelectable = statementsByFinancialCenter,
                        ShowButtonSubmit = enableSubmit,
                        ShowButtonPrint = enablePrint,
                        ShowAcceptBatch = enableAcceptBatch,
                        GenerationComplete = generationComplete,
                        Staging = staging,
                        StatementBatchCompleted = viewBatchProcess.Status == ViewBatchProcess.Statuss.BatchComplete,
                        BatchProcessName = viewBatchProcess.Name,
                        Details = statementDetails
                    };
                    timer.Stop();
                    TimeSpan ts = timer.Elapsed;
                    BatchProcessLogger.Current.Info("GetStatementDetails BatchProcessUid {0} - DONE Row Count {1} Elapsed {2}", 
                        batchProcessUid, result.Details.Count(), ts.ToString());
                    return result;
                }
                catch (Exception e)
                {
                    BatchProcessLogger.Current.Error($"Unable to get statement details batchProcessUid: {batchProcessUid} Exception", e);
                    throw;
                }
            }
        }

        /// <summary>
        /// True when generated plus errored items reach the batch's detail total. With a total of
        /// 10, 7 generated and 3 errors give 10 &gt;= 10, so the batch is complete; 7 generated
        /// with no error count give 7 &lt; 10. A missing or zero total counts as not complete, so
        /// an empty batch never reads as finished.
        /// </summary>
        private static bool IsGenerationComplete(ViewBatchProcess viewBatchProcess)
        {
            if (viewBatchProcess == null || viewBatchProcess.TotalDetailItemsNull == null || viewBatchProcess.TotalDetailItemsNull == 0)
            {
                return false;
            }

            // A null count is treated as zero.
            var totalGeneratedItems = (viewBatchProcess.TotalGeneratedItemsNull == null) ? 0 : viewBatchProcess.TotalGeneratedItems;
            var totalErrorItems = (viewBatchProcess.TotalErrorItemsNull == null) ? 0 : viewBatchProcess.TotalErrorItems;

            return totalGeneratedItems + totalErrorItems >= viewBatchProcess.TotalDetailItems;
        }

        /// <summary>
        /// Wraps the uids for the selection procedure and takes their batch from the first uid
        /// only. If that detail is not found, BatchProcessUid is Guid.Empty; an empty list leaves
        /// it unset.
        /// </summary>
        private SelectedBatchDetailsDto GetSelectedBatchDetailsDtoFromBatchProcessDetailUids(ObjectContext objectContext, List<Guid> batchProcessDetailUids)
        {
            var dto = new SelectedBatchDetailsDto()
            {
                BatchProcessDetailUids = batchProcessDetailUids
            };
            if (batchProcessDetailUids.Any())
            {
                var firstBatchProcessUid = batchProcessDetailUids.First();
                var batchProcessDetail = new BatchProcessDetailFactory(objectContext).FindFirst("BatchProcessDetailUid={0}", firstBatchProcessUid);
                dto.BatchProcessUid = batchProcessDetail?.BatchProcessUid ?? Guid.Empty;
            }
            return dto;
        }

        /// <summary>
        /// Adds a log entry tagged with this repository for any failure and rethrows the exception
        /// to the caller.
        /// </summary>
        private void SetSelectedBatchProcessDetail(ObjectContext objectContext, SelectedBatchDetailsDto selectedBatchDetails)
        {
            try
            {
                statementBatchActions.SetSelectedBatchProcessDetail(objectContext, selectedBatchDetails);
            }
            catch (Exception e)
            {
                BatchProcessLogger.Current.Error($"BatchProcessStatementRepository: SetSelectedBatchProcessDetail", e);
                throw;
            }
        }

        /// <summary>
        /// Computes the button flags alongside the rows. Submit follows whether e-statement sending
        /// is enabled, print is always on, and financial-center selection follows the practice
        /// setting. Accept Batch is off once the batch status is BatchComplete; otherwise it is on
        /// only when no row has an attachment.
        /// </summary>
        private IEnumerable<ViewBatchProcessDetailStatementsDto> GetStatementDetails(ObjectContext objectContext, Guid batchProcessUid, out bool enableSubmit, out bool enablePrint, out bool enableAcceptBatch, out bool statementsByFinancialCenter)
        {
            // Assigned first because out parameters must be set before the early return below,
            // where it stays true.
            enableAcceptBatch = true;

            enableSubmit = getEnableSubmit(objectContext);
            enablePrint = getEnablePrint(objectContext);
            statementsByFinancialCenter = getStatementsByFinancialCenter(objectContext);

            // Guid.Empty skips the database load and returns no rows, but the flags above are
            // still filled in.
            if (batchProcessUid == Guid.Empty)
            {
                return new List<ViewBatchProcessDetailStatementsDto>();
            }

            var batchProcessDetailStatementsList = FetchStatementDetails(objectContext, batchProcessUid, this.emailDependencyStatusLookupService);

            var batchProcess = FindViewBatchProcess(objectContext, batchProcessUid);

            if (batchProcess != null && batchProcess.Status == ViewBatchProcess.Statuss.BatchComplete)
            {
                enableAcceptBatch = false;
            }
            else 
            {
                enableAcceptBatch = IsAcceptBatchEnabled(batchProcessDetailStatementsList);
            }

            // Rows keep the order the fetch sorted them in.
            return batchProcessDetailStatementsList.Cast<ViewBatchProcessDetailStatements>().Select(e => e.Map<ViewBatchProcessDetailStatementsDto>()).ToList();
        }

        /// <summary>
        /// Runs the LoadBatchProcessDetailStatements procedure for one batch, with refreshOnly set
        /// to 0 and the paperless blocking flag passed as 1 or 0. It then sorts the rows by last
        /// name, then by first name. Returns null when the fetch result is not a
        /// ViewBatchProcessDetailStatements list.
        /// </summary>
        private static IEntityObjectList<ViewBatchProcessDetailStatements> FetchStatementDetails(ObjectContext objectContext, Guid batchProcessUid, IEmailDependencyStatusLookupService emailDependencyStatusLookupService)
        {
            var blockSendPaperlessStatements = BlockSendPaperlessStatements(emailDependencyStatusLookupService);

            var result = objectContext.FetchEntityListWithTimeout("LoadBatchProcessDetailStatements",
                300000, 
                "@batchProcessUid", batchProcessUid, 
                "@refreshOnly", 0,
                "@blockSendPaperlessStatements", blockSendPaperlessStatements ? 1 : 0) as IEntityObjectList<ViewBatchProcessDetailStatements>;
            if (result == null)
            {
                return null;
            }

            result.Sort(new string[] {"ArpLastName", "ArpFirstName"});

            return result;
        }

        /// <summary>
        /// Asks whether statement batches should be interrupted because email notifications are
        /// inactive, describing a new batch of the statements type. The Interupt answer becomes the
        /// blocking flag.
        /// </summary>
        private static bool BlockSendPaperlessStatements(IEmailDependencyStatusLookupService emailDependencyStatusLookupService)
        {
            var status = emailDependencyStatusLookupService.InteruptWhereEmailNotificationInactiveForStatementBatches(
                new InteruptStatementRequest()
                {
                      IsNew = true,
                      BatchProcessTypeUid = SystemGuid.StatementsBatchProcessTypeUid
                });

            return status.Interupt;
        }

        /// <summary>
        /// All over no rows returns true, so a batch with no rows enables Accept Batch.
        /// </summary>
        private bool IsAcceptBatchEnabled(IEntityObjectList<ViewBatchProcessDetailStatements> batchProcessDetailStatementsList)
        {
            return batchProcessDetailStatementsList.Cast<ViewBatchProcessDetailStatements>().All(batchProcessDetailStatements => batchProcessDetailStatements.AttachmentUid == Guid.Empty);
        }

        /// <summary>
        /// An unset StatementsByFinancialCenter setting reads as false.
        /// </summary>
        private bool getStatementsByFinancialCenter(ObjectContext objectContext)
        {
            var practiceSettings = PracticeSettings.GetPracticeSettings(objectContext, true);
            return practiceSettings.StatementsByFinancialCenterNull != null && (bool)practiceSettings.StatementsByFinancialCenterNull;
        }

        /// <summary>
        /// Returns the first match for the uid, and callers treat null as no such batch.
        /// </summary>
        private static ViewBatchProcess FindViewBatchProcess(ObjectContext objectContext, Guid batchProcessUid)
        {
            var  factory = new ViewBatchProcessFactory(objectContext);
            return factory.FindFirst("BatchProcessUid = {0}", batchProcessUid);
        }

        /// <summary>
        /// Print stays enabled whatever context is passed in.
        /// </summary>
        private bool getEnablePrint(ObjectContext objectContext)
        {
            return true;
        }
        private bool getEnableSubmit(ObjectContext objectContext)
        {
            return this.electronicStatementRepository.IsEStatementsSendingEnabled(objectContext);
        }

    }
}
