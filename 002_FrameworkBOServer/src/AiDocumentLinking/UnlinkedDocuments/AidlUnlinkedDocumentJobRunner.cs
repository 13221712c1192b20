/*
 * Runs one pass of AI document linking over every document the unlinked document service returns.
 * Run resets the shared static AidlDocumentStats, checks the license, loads and validates
 * configuration and configures the rate limiter for the configured client. It then hands each
 * document in turn to the identification service, feeding each resulting context into the stats.
 * Afterwards it reads the limiter's too-many-requests count, logs run totals and writes usage
 * metrics. Authentication failures and contexts reporting NotAuthorized or InvalidPrompt end the
 * run by exception; other per-document exceptions are logged and the loop moves on.
 */
using FrameworkBO.Server.AiDocumentLinking.Interfaces;
using FrameworkBO.Server.AiDocumentLinking.Models;
using FrameworkBO.Server.AiDocumentLinking.Services;
using FrameworkBO.Server.Interfaces.AiDocumentLinking;
using cyviRix.Framework.Exceptions;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.Interfaces.FND;
using cyviRix.FrameworkBO.Interfaces.Util.HttpUtil;
using cyviRix.FrameworkBO.ServerLogging.Interfaces;
using cyviRix.FrameworkBO.Util.HttpUtil;
using Neo.Core;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Security.Authentication;
using UsageMetrics = cyviRix.Prm.BusinessObject;

namespace FrameworkBO.Server.AiDocumentLinking.UnlinkedDocuments
{
    public class AidlUnlinkedDocumentJobRunner : IAidlDocumentLinkingJobRunner
    {
        private readonly IAidlConfig _aiConfig;
        private readonly IAidlUnlinkedDocumentService _unlinkedDocumentService;
        private readonly IAidlUnlinkedDocumentIdentificationService iAidlUnlinkedDocumentIdentificationService;
        private readonly IAppServerDbContext _dbContextProvider;
        private readonly IAiDocumentLinkingLogger _logger;
        private readonly IUsageMetricService _usageMetricService;
        private readonly ISlidingTokenBucketRateLimiterFactory _rateLimiterFactory;
        /// <summary>
        /// Subtype names under DocumentLinkingMetricType used when recording usage metrics at the
        /// end of a run.
        /// </summary>
        private const string DocumentsProcessedSubtype = "Documents Processed";
        private const string DocumentsSuccessfullyMatchedSubtype = "Documents Successfully Matched";
        private const string NumberOfTokensUsedSubtype = "Number of Tokens Used";
        private const string DocumentLinkingMetricType = "AI Document Linking";
        private readonly IAidlAssetConfig _assetConfig;

        /// <summary>
        /// Takes the concrete AidlConfig type rather than IAidlConfig, so whatever builds this
        /// runner must be able to supply that class.
        /// </summary>
        public AidlUnlinkedDocumentJobRunner(AidlConfig aiConfig, IAidlUnlinkedDocumentService unlinkedDocumentService, IAidlUnlinkedDocumentIdentificationService iAidlUnlinkedDocumentIdentificationService, IAppServerDbContext dbContextProvider, IAiDocumentLinkingLogger logger, IUsageMetricService usageMetricService, IAidlAssetConfig assetConfig, ISlidingTokenBucketRateLimiterFactory rateLimiterFactory)
        {
            _aiConfig = aiConfig;
            _unlinkedDocumentService = unlinkedDocumentService;
            this.iAidlUnlinkedDocumentIdentificationService = iAidlUnlinkedDocumentIdentificationService;
            _dbContextProvider = dbContextProvider;
            _logger = logger;
            _usageMetricService = usageMetricService;
            _assetConfig = assetConfig;
            _rateLimiterFactory = rateLimiterFactory;
        }

        public void Run()
        {
            // Stats are static and shared, so clearing them first keeps earlier runs' counts out
            // of this run's logs and metrics.
            AidlDocumentStats.Reset();

            using ObjectContext objectContext = _dbContextProvider.GetDefaultObjectContext("AiDocumentLinkingJobRunner.Run");

            // An unlicensed asset ends the run quietly after IsLicensed records NotLicensed in the
            // stats and logs an error; no metrics are written.
            if (!IsLicensed(objectContext))
            {
                return;
            }

            var stopwatch = StartStopwatch();

            // LoadConfig throws when the attachment mapping or the document service URL is
            // missing, so those cases stop the run before the DisableAiDocumentLinking flag is
            // even checked.
            var config = LoadConfig(objectContext);

            if (config.DisableAiDocumentLinking)
            {
                return;
            }

            // The rate limiter client is created or updated before any document is fetched, so its
            // settings reflect the configuration loaded just above.
            ConfigureRateLimiter(config);

            var unlinkedDocuments = GetUnlinkedDocuments(objectContext);

            ProcessDocuments(unlinkedDocuments, config);

            // Reached only when the loop finishes; an exception thrown out of IdentifyDocuments
            // skips the timing log, the rate limiter stats and the usage metrics.
            FinalizeRun(objectContext, config, stopwatch);
        }

        private bool IsLicensed(ObjectContext objectContext)
        {
            if (_assetConfig.HasLicensed(objectContext))
            {
                return true;
            }

            AidlDocumentStats.Stats.NotLicensed = true;
            _logger.Instance().ErrorFormat("AiDocumentLinkingJobRunner run aborted - AI Document Linking asset not enabled.");
            return false;
        }

        private Stopwatch StartStopwatch()
        {
            var stopwatch = new Stopwatch();
            stopwatch.Start();
            return stopwatch;
        }

        /// <summary>
        /// Builds the limiter parameters from RequestsPerInterval, InternalInSeconds and ClientId;
        /// the third to fifth arguments are fixed literals passed unchanged on every run.
        /// </summary>
        private void ConfigureRateLimiter(AidlConfigDto config)
        {
            var rateLimiterParameters = new RateLimitingParametersDto(
                    config.RequestsPerInterval,
                    config.InternalInSeconds,
                    0,
                    0,
                    180,
                    config.ClientId
                );

            _rateLimiterFactory.CreateOrUpdateClient(rateLimiterParameters);
        }


        /// <summary>
        /// ToList materialises the documents before the loop starts, so the fetch is complete
        /// before any document is identified.
        /// </summary>
        private List<UnlinkedDocumentsDto> GetUnlinkedDocuments(ObjectContext objectContext)
        {
            return _unlinkedDocumentService.GetDocumentsToProcess(objectContext).ToList();
        }

        private void ProcessDocuments(IEnumerable<UnlinkedDocumentsDto> unlinkedDocuments, AidlConfigDto config)
        {
            IdentifyDocuments(unlinkedDocuments, config);
        }

        private void FinalizeRun(ObjectContext objectContext, AidlConfigDto config, Stopwatch stopwatch)
        {
            stopwatch.Stop();
            GetRateLimiterStats(config);
            LogDocumentsProcessed(stopwatch);
            UpdateUsageMetrics(objectContext);
        }

        /// <summary>
        /// Documents are handled one at a time in fetch order. documentContext stays null when
        /// IdentifyDocument throws, and that null is still passed to AidlDocumentStats.Update and
        /// to the abort check.
        /// </summary>
        private void IdentifyDocuments(IEnumerable<UnlinkedDocumentsDto> unlinkedDocuments, AidlConfigDto configDto)
        {
            foreach (var unlinkedDocument in unlinkedDocuments)
            {
                AidlDocumentContext documentContext = null;

                try
                {
                    documentContext = IdentifyDocument(unlinkedDocument, configDto);
                }
                catch (AuthenticationException iex)
                {
                    HandleException(iex, unlinkedDocument);
                    throw;
                }
                catch (Exception ex)
                {
                    HandleException(ex, unlinkedDocument);
                }

                AidlDocumentStats.Update(documentContext);

                // Checked after the stats update, so the document that triggers an abort has still
                // been passed to the stats.
                ThrowIfJobRunnerShouldAbort(documentContext);
            }
        }

        /// <summary>
        /// Times only the identification call and then logs the result. The log is written inside
        /// the caller's try block, so an error while logging is treated as a failure of this
        /// document.
        /// </summary>
        private AidlDocumentContext IdentifyDocument(UnlinkedDocumentsDto unlinkedDocument, AidlConfigDto configDto)
        {
            var timer = new Stopwatch();
            timer.Start();

            var documentContext = iAidlUnlinkedDocumentIdentificationService.IdentifyDocument(unlinkedDocument, configDto);

            timer.Stop();

            LogDocumentProcessed(documentContext, timer);

            return documentContext;
        }

        /// <summary>
        /// Elapsed is formatted as hours, minutes, seconds and six fractional digits, so 65.25
        /// seconds prints as 00:01:05.250000. Stats is read with null-conditional access, so a
        /// missing Stats object logs empty values rather than throwing.
        /// </summary>
        private void LogDocumentsProcessed(Stopwatch stopwatch)
        {
            _logger.Instance().InfoFormat("Identify Documents Run Complete " +
                "DocumentsProcessed: {0} " +
                "SuccessCount: {1} " +
                "Failures: {2} " +
                "TooManyReqeusts: {3} " +
                "Duration: {4} ",
                AidlDocumentStats.Stats?.DocumentsProcessed,
                AidlDocumentStats.Stats?.MessagesCreated,
                AidlDocumentStats.Stats?.LinkingFailures,
                AidlDocumentStats.Stats?.TooManyRequests,
                stopwatch.Elapsed.ToString(@"hh\:mm\:ss\.ffffff"));

            // Placeholders are numbered out of text order: NoRecipientAtAll uses {9}, which
            // matches the last argument, so new fields must be given matching indexes.
            _logger.Instance().InfoFormat("Identify Documents Run Stats " +
                "ConfidenceLevelTooLow: {0} " +
                "NoCategory: {1} " +
                "NoPatient: {2} " +
                "NoRecipientFromAI: {3} " +
                "NoRecipientAtAll: {9} " +
                "NoSummary: {4} " +
                "TotalTokens: {5} " +
                "PromptTokens: {6} " +
                "CompletionTokens: {7} " +
                "ProcessTime: {8} ",
                AidlDocumentStats.Stats?.ConfidenceLevelTooLow,
                AidlDocumentStats.Stats?.NoCategory,
                AidlDocumentStats.Stats?.NoPatient,
                AidlDocumentStats.Stats?.NoRecipientFromAI,
                AidlDocumentStats.Stats?.NoSummary,
                AidlDocumentStats.Stats?.TokenStats.TotalTokens,
                AidlDocumentStats.Stats?.TokenStats.PromptTokens,
                AidlDocumentStats.Stats?.TokenStats.CompletionTokens,
                AidlDocumentStats.Stats?.ProcessingTime,
                AidlDocumentStats.Stats?.NoRecipientAtAll);
        }

        /// <summary>
        /// UnlinkedDocument and MessageAAMetaData are dereferenced directly, while DocumentData and
        /// Summary use null-conditional access. This expects the identification service to return a
        /// context with the first two set.
        /// </summary>
        private void LogDocumentProcessed(AidlDocumentContext documentContext, Stopwatch stopwatch)
        {
            _logger.Instance().InfoFormat("Identify Document Complete " +
                "{0} " +
                "FileName: {1} " +
                "Category: {2} " +
                "Confidence: {3} " +
                "MessageUid: {4} " +
                "SendResult: {5} " +
                "StatusCode: {6} " +
                "Failure Reason: {7} " +
                "Duration: {8} ",
                documentContext.UnlinkedDocument.DocumentId,
                documentContext.DocumentData?.FileName,
                documentContext.Summary?.Category,
                documentContext.Summary?.Confidence,
                documentContext.MessageAAMetaData.MessageUid,
                documentContext.SendResult,
                documentContext.StatusCode,
                documentContext.FailureReason,
                stopwatch.Elapsed.ToString(@"hh\:mm\:ss\.ffffff"));
        }

        /// <summary>
        /// Logs both the document id and the unlinked document id so a failing document can be
        /// traced, and passes the exception to the logger.
        /// </summary>
        private void HandleException(Exception ex, UnlinkedDocumentsDto unlinkedDocument)
        {
            var msg = $"AiDocumentLinking (Exception) {unlinkedDocument.DocumentId} UnlinkedDocumentId: {unlinkedDocument.UnlinkedDocumentId}";
            _logger.Instance().Error(msg, ex);
        }

        /// <summary>
        /// A null context or any other SendResult matches no case and lets the loop continue.
        /// NotAuthorized and InvalidPrompt throw DeveloperException, ending the run; InvalidPrompt
        /// uses the context's own FailureReason and falls back to a fixed message.
        /// </summary>
        private void ThrowIfJobRunnerShouldAbort(AidlDocumentContext documentContext)
        {
            switch (documentContext?.SendResult)
            {
                case AidlSendResponseResultType.NotAuthorized:
                    var apiMessage = "Error: Document API is not authorized. Unable to send Document";
                    _logger.Instance().Error(apiMessage);
                    throw new DeveloperException(apiMessage);

                case AidlSendResponseResultType.InvalidPrompt:
                    var message = documentContext.FailureReason ?? "DocumentService System prompt not configured. Unable to send Document";
                    _logger.Instance().Error(message);
                    throw new DeveloperException(message);
            }
        }

        /// <summary>
        /// A null config from Load also fails the first check through the null-conditional and is
        /// reported as a missing attachment mapping.
        /// </summary>
        private AidlConfigDto LoadConfig(ObjectContext objectContext)
        {
            var config = _aiConfig.Load(objectContext);

            if (config?.AttachmentMapping == null)
            {
                throw new ArgumentNullException("AttachmentMapping", "AI Document Linking - Attachment Mapping not configured.");
            }

            if (string.IsNullOrWhiteSpace(config.DocumentServiceUrl))
            {
                throw new ArgumentNullException("DocumentServiceUrl", "AI Document Linking - Document Service Url not configured.");
            }

            return config;
        }

        /// <summary>
        /// The limiter's client config is looked up by ClientId; when none is found,
        /// TooManyRequests keeps whatever value the stats already hold.
        /// </summary>
        private void GetRateLimiterStats(AidlConfigDto config)
        {
            var rateLimiterClientConfigData = _rateLimiterFactory.GetRateLimiter().GetConfig(config.ClientId);
            if (rateLimiterClientConfigData != null)
            {
                AidlDocumentStats.Stats.TooManyRequests = rateLimiterClientConfigData.Stats.TooManyRequests;
            }
        }

        /// <summary>
        /// Each figure defaults to 0 when Stats is null. DocumentsProcessed is written twice, under
        /// its own subtype and under the number-of-documents subtype.
        /// </summary>
        private void UpdateUsageMetrics(ObjectContext objectContext)
        {
            _usageMetricService.UpdateUsageMetric(objectContext, DocumentLinkingMetricType, DocumentsProcessedSubtype, AidlDocumentStats.Stats?.DocumentsProcessed ?? 0);
            _usageMetricService.UpdateUsageMetric(objectContext, DocumentLinkingMetricType, DocumentsSuccessfullyMatchedSubtype, AidlDocumentStats.Stats?.MessagesCreated ?? 0);
            _usageMetricService.UpdateUsageMetric(objectContext, DocumentLinkingMetricType, NumberOfTokensUsedSubtype, AidlDocumentStats.Stats?.TokenStats.TotalTokens ?? 0);
            _usageMetricService.UpdateUsageMetric(objectContext, DocumentLinkingMetricType, UsageMetrics.UsageMetricConstants.IndexAI_Input_Tokens_SubType, AidlDocumentStats.Stats?.TokenStats.PromptTokens ?? 0);
            _usageMetricService.UpdateUsageMetric(objectContext, DocumentLinkingMetricType, UsageMetrics.UsageMetricConstants.IndexAI_Output_Tokens_SubType, AidlDocumentStats.Stats?.TokenStats.CompletionTokens ?? 0);
            _usageMetricService.UpdateUsageMetric(objectContext, DocumentLinkingMetricType, UsageMetrics.UsageMetricConstants.IndexAI_Processing_Time_SubType, AidlDocumentStats.Stats?.ProcessingTime ?? 0);
            _usageMetricService.UpdateUsageMetric(objectContext, DocumentLinkingMetricType, UsageMetrics.UsageMetricConstants.IndexAI_Number_Of_Pages_SubType, AidlDocumentStats.Stats?.PageCount ?? 0);
            _usageMetricService.UpdateUsageMetric(objectContext, DocumentLinkingMetricType, UsageMetrics.UsageMetricConstants.IndexAI_Number_Of_Documents_SubType, AidlDocumentStats.Stats?.DocumentsProcessed ?? 0);
        }
    }
}
