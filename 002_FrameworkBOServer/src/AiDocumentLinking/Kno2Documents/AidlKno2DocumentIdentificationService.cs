/*
 * Runs one document through AI identification and, for an incoming message, resolves the patient
 * and recipients and then creates the approval message. IdentifyDocument sends the document,
 * translates the reply or records the error, then grades the result against the minimum
 * confidence. SetDefaultRecipientAndPatient must run before CreateAAMessage, because
 * CreateAAMessage stops unless the patient metadata is marked valid and ValidRecipient is set.
 * Each public method opens its own object context and disposes it on exit, and only
 * CreateAAMessage calls SaveChanges.
 */
using System;
using System.Linq;
using FrameworkBO.Server.AiDocumentLinking.Interfaces;
using FrameworkBO.Server.AiDocumentLinking.Interfaces.Kno2;
using FrameworkBO.Server.AiDocumentLinking.Models;
using FrameworkBO.Server.AiDocumentLinking.Models.Kno2;
using FrameworkBO.Server.AiDocumentLinking.Services;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.ServerLogging.Interfaces;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using Newtonsoft.Json;
using AppService.Frameworks.Validation;
using FrameworkBO.Server.AiDocumentLinking.Translator;
using cyviRix.Framework.Util;
using Patient = cyviRix.Prm.BusinessObject.Patient;

namespace FrameworkBO.Server.AiDocumentLinking.Kno2Documents;

public class AidlKno2DocumentIdentificationService : IAidlKno2DocumentIdentificationService
{
    private readonly IAppServerDbContext _dbContextProvider;
    private readonly IAidlDocumentMessageService _aidlDocumentMessageService;
    private readonly IAiDocumentLinkingLogger _logger;
    private readonly IAidlAttachmentApprovalService _aidlAttachmentApprovalService;
    private readonly IAidlRecipientService _aidlRecipientService;
    private readonly IAiDlPatientService _patientService;
    private readonly IAidlOrderLinkingService _orderLinkingService;


    public AidlKno2DocumentIdentificationService(
        IAppServerDbContext dbContextProvider,
        IAidlDocumentMessageService aidlDocumentMessageService,
        IAiDocumentLinkingLogger logger,
        IAidlAttachmentApprovalService aidlAttachmentApprovalService,
        IAidlRecipientService aidlRecipientService,
        IAiDlPatientService patientService,
        IAidlOrderLinkingService orderLinkingService)
    {
        _dbContextProvider = dbContextProvider;
        _aidlDocumentMessageService = aidlDocumentMessageService;
        _logger = logger;
        _aidlAttachmentApprovalService = aidlAttachmentApprovalService;
        _aidlRecipientService = aidlRecipientService;
        _patientService = patientService;
        _orderLinkingService = orderLinkingService;
    }

    public AidlDocumentContext IdentifyDocument(AidlDocumentData aidlDocumentData, AidlConfigDto configDto)
    {
        using var objectContext = _dbContextProvider.GetDefaultObjectContext("AidlKno2DocumentIdentificationService");
        var documentContext = new AidlDocumentContext();
        documentContext.SetDocumentData(aidlDocumentData);
        
        // The send step must come first, because UpdateContextStatus reads the SendResult and
        // Summary left on the context after sending and translation.
        SendDocumentToIdentify(objectContext, documentContext, configDto);
        UpdateContextStatus(documentContext, configDto.MinimumConfidenceLevel);

        return documentContext;
    }

    public void SetDefaultRecipientAndPatient(KnO2MessageContext messageContext, AidlConfigDto configDto)
    {
        using var objectContext = _dbContextProvider.GetDefaultObjectContext("AidlKno2DocumentIdentificationService");
        // The full-name search runs first. The last-name search only queries when the first name
        // is blank, so at most one of the two reaches the matcher, and both pass it the same
        // document context.
        var patient = FindPatientWithFullName(messageContext, objectContext) ??
                      FindPatientByLastName(messageContext, objectContext);

        // With no patient found, the message context is left untouched, so PatientMetaData and
        // ValidRecipient keep whatever values they already had.
        if (patient == null)
            return;

        UpdateMessageContextWithPatientInfo(messageContext, patient);
        // The recipients mapped to the document's attachment type need that type before they are looked up (the type
        // the attachment gets).
        messageContext.DocumentContext.MatchedAttachmentTypeUid = _aidlAttachmentApprovalService.DetermineAttachmentTypeUid(objectContext, messageContext);
        
        messageContext.Recipients = _aidlRecipientService.GetRecipients(
            objectContext,
            configDto,
            patient,
            messageContext.DocumentContext);
        
        // ValidRecipient is only ever set to true here; an empty recipient list leaves it as it
        // was.
        if (messageContext.Recipients.Count > 0)
        {
            messageContext.ValidRecipient = true;
        }
    }

    /// <summary>
    /// Searches only when the first patient listed in the summary has both a first and a last name.
    /// A null anywhere along the Summary and Patients chain counts as blank.
    /// </summary>
    private Patient FindPatientWithFullName(KnO2MessageContext messageContext, ObjectContext objectContext)
    {
        var documentContext = messageContext.DocumentContext;
        if (!string.IsNullOrWhiteSpace(documentContext?.Summary?.Patients?.FirstOrDefault()?.FirstName) &&
            !string.IsNullOrWhiteSpace(documentContext?.Summary?.Patients?.FirstOrDefault()?.LastName))
        {
            return FindMatchingPatient(objectContext, documentContext);
        }
        return null;
    }

    /// <summary>
    /// Fallback for summaries whose first patient has a last name but a blank first name. When both
    /// names are blank, or only the last name is, neither finder searches.
    /// </summary>
    private Patient FindPatientByLastName(KnO2MessageContext messageContext, ObjectContext objectContext)
    {
        var documentContext = messageContext.DocumentContext;
        if (string.IsNullOrWhiteSpace(documentContext?.Summary?.Patients?.FirstOrDefault()?.FirstName) &&
            !string.IsNullOrWhiteSpace(documentContext?.Summary?.Patients?.FirstOrDefault()?.LastName))
        {
            return FindMatchingPatient(objectContext, documentContext);
        }
        return null;
    }

    /// <summary>
    /// Marks the patient as valid and copies its identifiers. The UID comes from PersonUid and the
    /// names from the linked Person.
    /// </summary>
    private void UpdateMessageContextWithPatientInfo(KnO2MessageContext messageContext, Patient patient)
    {
        messageContext.PatientMetaData = new Kno2PatientMetaData
        {
            IsValidPatient = true,
            PatientUid = patient.PersonUid,
            PatientFirstName = patient.Person.FirstName,
            PatientLastName = patient.Person.LastName,
            PatientMRN = patient.MedicalRecordNumber
        };
    }

    /// <summary>
    /// The message service leaves SendResult on the context. Only Success goes on to logging,
    /// translation and token counting; every other result is recorded as an error.
    /// </summary>
    private void SendDocumentToIdentify(ObjectContext objectContext, AidlDocumentContext documentContext, 
        AidlConfigDto configDto)
    {
        _aidlDocumentMessageService.SendDocument(objectContext, documentContext, configDto);
        
        if (documentContext.SendResult == AidlSendResponseResultType.Success)
        {
            SuccessSendResultWithRawDocument(documentContext);
        }
        else
        {
            RequestError(documentContext);
        }
    }

    private void UpdateContextStatus(AidlDocumentContext documentContext, int minimumConfidenceLevel)
    {
        // The checks run in order. A missing summary outranks everything, low confidence comes
        // next, and only a summary that meets the minimum is checked for category and patient
        // count. Example: confidence 60 with a minimum of 75 sets ConfidenceLevelTooLow and the
        // reason "ConfidenceLevel below minimal 60 expected 75".
        if (documentContext.Summary == null ||
            documentContext.SendResult == AidlSendResponseResultType.SummaryNotAvailable)
        {
            documentContext.SetFailureReason("Summary not available");
            documentContext.DocumentStats.NoSummary++;
        }
        else if (documentContext.Summary.Confidence < minimumConfidenceLevel)
        {
            documentContext.ConfidenceLevelTooLow = true;
            documentContext.SetFailureReason(
                $"ConfidenceLevel below minimal {documentContext.Summary.Confidence} expected {minimumConfidenceLevel}");
        }
        else
        {
            // A missing category does not end the method, so the multiple-patient check below
            // still runs and can add its own reason and the TooManyPatients result.
            if (string.IsNullOrWhiteSpace(documentContext.Summary.Category))
            {
                documentContext.SetFailureReason("No Category found in response");
                documentContext.DocumentStats.NoCategory++;
            }
            // Either the summary's own flag or more than one listed patient triggers this. A null
            // Patients array makes the length comparison false.
            if (documentContext.Summary.HasMultiplePatients || documentContext.Summary.Patients?.Length > 1)
            {
                documentContext.SetFailureReason("Multiple patients found", AidlSendResponseResultType.TooManyPatients);
                return;
            }
        }
    }

    private void SuccessSendResultWithRawDocument(AidlDocumentContext documentContext)
    {
        // The raw response goes to the log through Truncate(2000) before it is translated.
        _logger.Instance().Info(
            "Send Raw Document (SUCCESS) " +
            $"{documentContext.GetLogIdentifier()}" +
            $" RawReturn: {documentContext.RawReturn?.Truncate(2000)}");

        AidlResponseTranslator.Translate(documentContext);

        // Each token count falls back to 0 when the completion response or its token utilization
        // is absent.
        documentContext.DocumentStats.TokenStats.CompletionTokens = documentContext.CompletionResponse?.TokenUtilization?.CompletionTokens ?? 0;
        documentContext.DocumentStats.TokenStats.PromptTokens = documentContext.CompletionResponse?.TokenUtilization?.PromptTokens ?? 0;
        documentContext.DocumentStats.TokenStats.TotalTokens = documentContext.CompletionResponse?.TokenUtilization?.TotalTokens ?? 0;
    }

    private void RequestError(AidlDocumentContext documentContext)
    {

        // The length is 0 when there is no document data or content, so the error line can still
        // be built.
        var documentLength = documentContext.DocumentData?.Content?.Length ?? 0;
        string failureReason;
        try
        {
            // The raw response text itself becomes the failure reason.
            failureReason = documentContext.RawReturn;

        }
        catch (JsonException)
        {
            failureReason = "Unable to deserialize response (see RawReturn)";
        }

        documentContext.SetFailureReason(failureReason);

        _logger.Instance().Error(
            "Send Document (ERROR) " +
            $"{documentContext.GetLogIdentifier()}" +
            " " +
            $"UnlinkedDocumentId: {documentContext.UnlinkedDocument.UnlinkedDocumentId} " +
            $"HttpStatusCode {documentContext.StatusCode} " +
            $"SendResult {documentContext.SendResult} " +
            $"FailureStatus: {documentContext.FailureReason} " +
            $" Document Name: {documentContext.DocumentData?.FileName} " +
            $" Document Type: {documentContext.DocumentData?.MimeType} " +
            $"{$"Document Length: {documentLength} "}" +
            $"RawReturn: {documentContext.RawReturn?.Truncate(2000)}");

    }

    private Patient FindMatchingPatient(ObjectContext objectContext, AidlDocumentContext documentContext)
    {
        // The patient service returns a patient or an explanatory message. The message is logged
        // only when no patient was found and the message is not blank; either way, a miss returns
        // null.
        var (patient, message) = _patientService.GetPatientByMatchingValues(objectContext, documentContext);
        if (patient != null)
            return patient;

        if (string.IsNullOrWhiteSpace(message))
            return null;

        _logger.Instance().Info($"GetPatientByMatchingValues (Not Found) {message}");
        return null;
    }

    public CommandResult CreateAAMessage(KnO2MessageContext messageContext, AidlConfigDto config)
    {
        // The patient guard runs before the recipient guard. Each guard sets its own error on the
        // message context and returns a failure without opening a database context.
        if (!messageContext.PatientMetaData.IsValidPatient)
        {
            messageContext.SetError(Kno2MessageErrorEnum.PatientNotFound);
            return CommandResult.Failure("No patient found");
        }
        if (!messageContext.ValidRecipient)
        {
            messageContext.SetError(Kno2MessageErrorEnum.RecipientNotFound);
            return CommandResult.Failure("No recipients found");
        }


        // A new context is opened here, separate from the one used during the patient and
        // recipient lookup.
        using var objectContext = _dbContextProvider.GetDefaultObjectContext("AidlKno2DocumentIdentificationService");
        var result = _aidlAttachmentApprovalService.CreateAttachmentApprovalMessage(
            objectContext,
            messageContext);
        
        // On failure the method returns before SaveChanges, so nothing done in this context is
        // saved.
        if (!result.IsSuccess)
        {
            return CommandResult.Failure(result.GetErrorDescription());
        }

        // Orders are linked only when the configuration asks for it, and only after the approval
        // message was created successfully.
        if (config.LinkOrders)
        { 
            _orderLinkingService.LinkMatchingOrders(
                objectContext, 
                messageContext.DocumentContext);
        }

        // A single SaveChanges covers both the approval message and any order links.
        objectContext.SaveChanges();
        return CommandResult.Success();
    }
}
