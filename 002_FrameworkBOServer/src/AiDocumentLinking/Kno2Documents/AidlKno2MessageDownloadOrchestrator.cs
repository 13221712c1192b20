/*
 * Fetches pages of inbound messages from the remote service and turns each eligible one into an
 * attachment-approval message. OrchestrateAsync loops over the fetched pages. Each message passes
 * through attachment-list checks, a download, page-count and size validation, document
 * identification with default recipient and patient assignment, and then message creation. Every
 * message that enters processing ends with its remote status set to processed or suspended, and
 * its outcome is logged and counted by error type. One AidlKno2OrchestratorResult is shared by all
 * steps and accumulates counts and token usage across pages.
 */
using System.Linq;
using System.Threading.Tasks;
using AppService.Frameworks.Validation;
using FrameworkBO.Server.AiDocumentLinking.Interfaces;
using FrameworkBO.Server.AiDocumentLinking.Interfaces.Kno2;
using FrameworkBO.Server.AiDocumentLinking.Models;
using FrameworkBO.Server.AiDocumentLinking.Models.Kno2;
using cyviRix.Framework.Util;
using cyviRix.FrameworkBO.ServerLogging.Interfaces;

namespace FrameworkBO.Server.AiDocumentLinking.Kno2Documents
{
    public class AidlKno2MessageDownloadOrchestrator : IAidlKno2MessageDownloadOrchestrator
    {
        private readonly IAidlKno2MessageClient _aidlKno2MessageClient;
        private readonly IAidlKno2DocumentIdentificationService _documentIdentificationService;
        private readonly IAidlKno2AttachmentClient _aidlKno2AttachmentClient;
        private readonly IAiKno2MessageStatusClient _aidlKno2MessageStatusClient;
        private readonly IDocumentValidationService _documentValidationService;
        private readonly IAiDocumentLinkingLogger _logger;

        public AidlKno2MessageDownloadOrchestrator(
            IAidlKno2MessageClient aidlKno2MessageClient, 
            IAidlKno2DocumentIdentificationService documentIdentificationService,
            IAidlKno2AttachmentClient aidlKno2AttachmentClient,
            IAiKno2MessageStatusClient aidlKno2MessageStatusClient,
            IDocumentValidationService documentValidationService,
            IAiDocumentLinkingLogger logger)
        {
            _aidlKno2MessageClient = aidlKno2MessageClient;
            _documentIdentificationService = documentIdentificationService;
            _aidlKno2AttachmentClient = aidlKno2AttachmentClient;
            _aidlKno2MessageStatusClient = aidlKno2MessageStatusClient;
            _documentValidationService = documentValidationService;
            _logger = logger;
        }

        /// <summary>
        /// Fetches repeat until a page comes back empty or the reported total fits within one page
        /// size. GetMessagesAsync receives only the config, so no page offset is passed from here.
        /// </summary>
        public async Task<AidlKno2OrchestratorResult> OrchestrateAsync(AidlKno2ConfigDto kno2Config, AidlConfigDto config)
        {
            var result = new AidlKno2OrchestratorResult();

            while (true)
            {
                var (response, kno2Context) = await _aidlKno2MessageClient.GetMessagesAsync(kno2Config);
                // A null context also counts as a failed fetch. The result returned then holds
                // whatever earlier pages already counted.
                if (kno2Context?.SendResult != AidlSendResponseResultType.Success)
                {
                    return result;
                }
                
                var shouldStop = await ProcessMessagesFromKno2Async(response.Messages, kno2Config, config, result);

                if (shouldStop)
                {
                    break;
                }

                // With a PageSize of 50, a TotalCount of 50 stops after this page, while 51
                // fetches again.
                if (response.TotalCount <= kno2Config.ProductParameters.GetMessagesParams.PageSize)
                {
                    break;
                }
            }
            
            return result;
        }

        /// <summary>
        /// Returns true only for an empty page, which ends the outer loop. Otherwise it returns
        /// false once every message has been handled, whatever each outcome was.
        /// </summary>
        private async Task<bool> ProcessMessagesFromKno2Async(
            System.Collections.Generic.IList<Kno2Message> messages, 
            AidlKno2ConfigDto kno2Config, 
            AidlConfigDto config,
            AidlKno2OrchestratorResult result)
        {
            if (messages.Count == 0)
            {
                return true;
            }
                    
            foreach (var message in messages)
            {
                // This count is taken before validation, so rejected messages are included in the
                // total.
                result.TotalMessagesProcessed++;
                        
                var messageContext = new KnO2MessageContext
                {
                    Kno2MessageId = message.Id,
                };

                if (!await ValidateMessageAsync(message, messageContext, kno2Config, config, result))
                {
                    continue;
                }
                        
                if (!await ProcessMessageAsync(message, messageContext, kno2Config, config, result))
                {
                    continue;
                }

                // This is reached only when download, validation and identification all succeeded,
                // so DocumentContext is already set on the context.
                var commandResult = _documentIdentificationService.CreateAAMessage(messageContext, config);

                await FinalizeProcessingAsync(commandResult, messageContext, kno2Config, result);
                LogResult(messageContext, result);
                // Token usage is added even when message creation failed, because this runs after
                // FinalizeProcessingAsync whatever its outcome.
                UpdateOrchestratorResultUsage(result, messageContext);
            }

            return false;
        }

        /// <summary>
        /// The checks run in this order and stop at the first one that fails. Each rejection sets
        /// one error, suspends the message remotely and logs it before returning false.
        /// </summary>
        private async Task<bool> ValidateMessageAsync(
            Kno2Message message, 
            KnO2MessageContext messageContext, 
            AidlKno2ConfigDto kno2Config, 
            AidlConfigDto config, 
            AidlKno2OrchestratorResult orchestratorResult)
        {
            // A null Attachments collection is treated as zero attachments.
            var attachmentCount = message.Attachments?.Count() ?? 0;

            if (attachmentCount == 0)
            {
                messageContext.SetError(Kno2MessageErrorEnum.NoAttachments);
                await UpdateStatus(messageContext, kno2Config, false);
                LogResult(messageContext, orchestratorResult);
                return false;
            }
            
            if (attachmentCount > 1)
            {
                messageContext.SetError(Kno2MessageErrorEnum.TooManyAttachments);
                await UpdateStatus(messageContext, kno2Config, false);
                LogResult(messageContext, orchestratorResult);
                return false;
            }
            
            var attachment = message.Attachments.First();

            // This is an exact, case-sensitive comparison against the declared MIME type of the
            // listed attachment, made before any download.
            if (attachment.MimeType != "application/pdf")
            {
                messageContext.SetError(Kno2MessageErrorEnum.AttachmentNotPdf);
                await UpdateStatus(messageContext, kno2Config, false);
                LogResult(messageContext, orchestratorResult);
                return false;
            }
            
            // The test is strictly greater, so a size equal to the maximum passes. For 5000 bytes
            // against a 4000 limit, the extra log text reads "Actual Length 5000 Max Length
            // Allowed 4000".
            if (attachment.SizeInBytes > config.MaxDocumentSizeInBytes)
            {
                var additionalError = $"Actual Length {attachment.SizeInBytes} Max Length Allowed {config.MaxDocumentSizeInBytes}";
                messageContext.SetError(Kno2MessageErrorEnum.AttachmentTooLarge);
                await UpdateStatus(messageContext, kno2Config, false);
                LogResult(messageContext, orchestratorResult, additionalError);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Sets the remote status to processed when the command succeeded and to suspended
        /// otherwise. Only successes are counted as created messages.
        /// </summary>
        private async Task FinalizeProcessingAsync(
            AppService.Frameworks.Validation.CommandResult result, 
            KnO2MessageContext context, 
            AidlKno2ConfigDto config, 
            AidlKno2OrchestratorResult orchestratorResult)
        {
            var isSuccess = result.IsSuccess;

            // An error already recorded on the context is kept, not replaced by one derived from
            // the command result.
            if (context.Error == Kno2MessageErrorEnum.NoError && result.IsFailure)
            {
                context.SetError(ExtractErrorFromCommandResult(result));
            }

            await UpdateStatus(context, config, isSuccess);
    
            if (isSuccess)
            {
                orchestratorResult.TotalMessagesCreated++;
            }
        }

        private Kno2MessageErrorEnum ExtractErrorFromCommandResult(AppService.Frameworks.Validation.CommandResult result)
        {
            if (result.IsSuccess)
                return Kno2MessageErrorEnum.NoError;
    
            var errorMessage = result.GetValidationResultErrorMessages();

            // The substrings are checked in this order, so text containing both maps to
            // PatientNotFound. Any other failure text maps to MessageFailedToCreate.
            return errorMessage.Contains("No patient found")       ? Kno2MessageErrorEnum.PatientNotFound :
                   errorMessage.Contains("No recipients found")    ? Kno2MessageErrorEnum.RecipientNotFound : 
                                                                     Kno2MessageErrorEnum.MessageFailedToCreate;
        }

        private void UpdateOrchestratorResultUsage(AidlKno2OrchestratorResult orchestratorResult, KnO2MessageContext messageContext)
        {
            orchestratorResult.TotalCompletionTokens += messageContext.CompletionTokens;
            orchestratorResult.TotalPromptTokens += messageContext.PromptTokens;
            orchestratorResult.TotalTokenUsed += messageContext.TotalTokens;
        }
        
        /// <summary>
        /// Only the status result type is stored on the context; the second element of the client's
        /// returned tuple is discarded.
        /// </summary>
        private async Task UpdateStatus(KnO2MessageContext messageContext, AidlKno2ConfigDto kno2Config, bool setToProcessed)
        {
            if (setToProcessed)
            {
                (messageContext.StatusResultType, _) =
                    await _aidlKno2MessageStatusClient.SetProcessedAsync(messageContext.Kno2MessageId, kno2Config);
            }
            else
            {
                (messageContext.StatusResultType, _) = await _aidlKno2MessageStatusClient.SetSuspendedAsync(
                    messageContext.Kno2MessageId, kno2Config);
            }
        }

        /// <summary>
        /// A null context returns without being counted. Otherwise the count for the context's
        /// error is incremented before logging, and that includes NoError.
        /// </summary>
        private void LogResult(KnO2MessageContext messageContext, AidlKno2OrchestratorResult orchestratorResult, string additionalError = "")
        {
            if (messageContext is null)
            {
                return;
            }

            orchestratorResult.ErrorTracker.IncrementErrorCount(messageContext.Error);
            
            switch (messageContext.Error)
            {
                // NoError reaches this method only from the call after message creation, because
                // every earlier failure path sets an error first.
                case Kno2MessageErrorEnum.NoError:
                    _logger.Instance().InfoFormat("Attachment Approval Message Sent MessageUid: {0}", messageContext.DocumentContext.MessageAAMetaData.MessageUid);
                    break;
                case Kno2MessageErrorEnum.NoAttachments:
                    _logger.Instance().InfoFormat("No attachments in message Kno2MessageId: {0}", messageContext.Kno2MessageId);
                    break;
                case Kno2MessageErrorEnum.TooManyAttachments:
                    _logger.Instance().InfoFormat("Too many attachments in message Kno2MessageId: {0}", messageContext.Kno2MessageId);
                    break;
                case Kno2MessageErrorEnum.PatientNotFound:
                    // Uses the first patient if there is one, so an empty Patients list logs
                    // blank values.
                    _logger.Instance().InfoFormat("Unable to match patient: Patient First Name {0} | Patient Last Name {1} | Patient DOB {2}", messageContext.DocumentContext?.Summary?.Patients?.FirstOrDefault()?.FirstName ?? "", messageContext.DocumentContext?.Summary?.Patients?.FirstOrDefault()?.LastName ?? "", messageContext.DocumentContext?.Summary?.Patients?.FirstOrDefault()?.DateOfBirth ?? "");
                    break;
                case Kno2MessageErrorEnum.RecipientNotFound:
                    _logger.Instance().InfoFormat("Unable to match patient: Recipient First Name {0} Recipient Last Name {1}", messageContext.DocumentContext?.Summary?.Recipient?.FirstName ?? "", messageContext.DocumentContext?.Summary?.Recipient?.LastName ?? "");
                    break;
                case Kno2MessageErrorEnum.AttachmentNotValid:
                    _logger.Instance().InfoFormat("Attachment is missing or invalid in message Kno2MessageId: {0}", messageContext.Kno2MessageId);
                    break;
                case Kno2MessageErrorEnum.AttachmentNotPdf:
                    _logger.Instance().InfoFormat("Attachment file type is not a pdf Kno2MessageId: {0}", messageContext.Kno2MessageId);
                    break;
                case Kno2MessageErrorEnum.AttachmentRequiresRetry:
                    _logger.Instance().InfoFormat("Retry getting attachment later Kno2MessageId: {0}", messageContext.Kno2MessageId);
                    break;
                case Kno2MessageErrorEnum.MessageFailedToCreate:
                    _logger.Instance().InfoFormat("AA Message failed to create Kno2MessageId: {0}", messageContext.Kno2MessageId);
                    break;
                case Kno2MessageErrorEnum.TooManyPages:
                    _logger.Instance().InfoFormat("Received attachment contains too many pages Kno2MessageId: {0}, {1} Status set to suspended", messageContext.Kno2MessageId, additionalError);
                    break;
                case Kno2MessageErrorEnum.AttachmentTooLarge:
                    _logger.Instance().InfoFormat("Received attachment Kno2MessageId: {0}, {1}", messageContext.Kno2MessageId, additionalError);
                    break;
                // DocumentProcessingError has no case of its own and ends up here, with the
                // truncated failure reason as the extra text.
                default:
                    _logger.Instance().InfoFormat("Unable to process document Kno2MessageId: {0}, {1}", messageContext.Kno2MessageId, additionalError);
                    break;
            }
        }

        /// <summary>
        /// Returns false after any failed step, leaving the caller only to skip the message. On
        /// success, the context holds the identified document with the default recipient and
        /// patient applied.
        /// </summary>
        private async Task<bool> ProcessMessageAsync(
            Kno2Message message, 
            KnO2MessageContext messageContext,
            AidlKno2ConfigDto kno2Config, 
            AidlConfigDto config, 
            AidlKno2OrchestratorResult orchestratorResult)
        {
            // ValidateMessageAsync has already required exactly one attachment, so First finds an
            // element here.
            var attachment = message.Attachments.First();
            var (documentData, shouldContinue) = await DownloadAttachmentAsync(attachment, kno2Config, messageContext, orchestratorResult);

            if (!shouldContinue)
            {
                return false;
            }

            if (!await ValidateAttachmentDownloadedAsync(documentData, config, kno2Config, messageContext, orchestratorResult))
            {
                return false;
            }

            if (!IdentifyDocument(message, documentData, config, messageContext, orchestratorResult))
            {
                await UpdateStatus(messageContext, kno2Config, false);
                return false;
            }
            
            _documentIdentificationService.SetDefaultRecipientAndPatient(messageContext, config);
            
            return true;
        }

        private async Task<(AidlDocumentData documentData, bool shouldContinue)> DownloadAttachmentAsync(
            Kno2Attachment attachment, 
            AidlKno2ConfigDto kno2Config, 
            KnO2MessageContext messageContext,
            AidlKno2OrchestratorResult orchestratorResult)
        {
            var (documentData, _) = await _aidlKno2AttachmentClient.DownloadAttachmentAsync(attachment, kno2Config);
            
            // A null result, null content or an empty byte array all count as an invalid
            // attachment.
            if (documentData?.Content?.Length is null or 0)
            {
                messageContext.SetError(Kno2MessageErrorEnum.AttachmentNotValid);
                await UpdateStatus(messageContext, kno2Config, false);
                LogResult(messageContext, orchestratorResult);
                return (null, false);
            }

            return (documentData, true);
        }

        /// <summary>
        /// These checks validate the downloaded bytes, in addition to the declared-size check in
        /// ValidateMessageAsync. Page count is checked first, and the first failure ends the
        /// checks.
        /// </summary>
        private async Task<bool> ValidateAttachmentDownloadedAsync(
            AidlDocumentData documentData, 
            AidlConfigDto config,
            AidlKno2ConfigDto kno2Config, 
            KnO2MessageContext messageContext,
            AidlKno2OrchestratorResult orchestratorResult)
        {
            if (!_documentValidationService.ValidatePageCount(config, documentData, out var pageCount))
            {
                messageContext.SetError(Kno2MessageErrorEnum.TooManyPages);
                await UpdateStatus(messageContext, kno2Config, false);
                // The count from the out parameter goes into the log text, for example "pageCount:
                // 120".
                LogResult(messageContext, orchestratorResult, $"pageCount: {pageCount}");
                return false;
            }

            if (!_documentValidationService.ValidateAttachmentSize(config, documentData, out var sizeInBytes))
            {
                messageContext.SetError(Kno2MessageErrorEnum.AttachmentTooLarge);
                await UpdateStatus(messageContext, kno2Config, false);
                LogResult(messageContext, orchestratorResult, $"Size In Bytes: {sizeInBytes}");
                return false;
            }
            
            return true;
        }
        
        private bool IdentifyDocument(
            Kno2Message message, 
            AidlDocumentData documentData, 
            AidlConfigDto config, 
            KnO2MessageContext messageContext,
            AidlKno2OrchestratorResult orchestratorResult)
        {
            // A failed identification is logged here; the caller then suspends the message
            // remotely so it drops out of later fetches.
            var documentContext = _documentIdentificationService.IdentifyDocument(documentData, config);

            if (documentContext.SendResult != AidlSendResponseResultType.Success)
            {
                messageContext.SetError(Kno2MessageErrorEnum.DocumentProcessingError);
                // The Truncate extension cuts FailureReason to 100 characters before it goes into
                // the log text.
                LogResult(messageContext, orchestratorResult, documentContext.FailureReason.Truncate(100));
                return false;
            }
                                         
            messageContext.DocumentContext = documentContext;
            // When the message has no subject, the subject falls back to the downloaded file name.
            // string.Join over that single value gives an empty string when the name is null.
            messageContext.Subject = message.Subject ?? string.Join(" ", documentContext.DocumentData?.FileName);
            
            return true;
        }
    }
}
