/*
 * Builds and sends the request that pushes one patient's contact details to the portal's
 * save-person API, either from a processor or on demand after a patient save. A JSON parameter
 * string is deserialised into a request holding person and user ids. CreatePayload loads the
 * active person, fills a DTO with vendor ids, modify date and primary and emergency contacts, and
 * wraps it in a PayloadContext tagged with the patient. Send and SendOnDemand hand the transport
 * to the base class, then interpret the send result through ProcessSendSuccess or
 * ProcessSendError; only SendOnDemand returns that interpretation to its caller. Each payload
 * build also records a separate emergency-contact transacted entry and updates its review date.
 */
using FrameworkBO.Server.InteliChart.Infrastructure;
using FrameworkBO.Server.InteliChart.Interfaces;
using FrameworkBO.Server.InteliChart.Models;
using Neo.Core;
using cyviRix.FrameworkBO.InteliChart.Models;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.ServerLogging.Interfaces;
using Neo.Core.Qualifiers;
using Newtonsoft.Json;
using System;
using System.Linq;

namespace  FrameworkBO.Server.InteliChart.Payloads
{
  /// <summary>
  /// This service implementation supports calling the Premium Portal's SaveIndividualPracticePerson API via:
  /// 1) A processing queue.
  /// 2) As requested by native Dralano's patient save code.
  /// </summary>
  public class SaveIndividualPracticePersonOnDemand : IcRequestProcessorBase, ISaveIndividualPracticePersonOnDemand
  {
    private readonly IVendorPracticeIdService _vendorPracticeIdService;
    private readonly IAppServerDbContext _dbContextProvider;
    private readonly IContactHelper _contactHelper;

    /// <summary>
    /// The web client, logger and review date service are passed to the base class; only the
    /// database provider, vendor practice id service and contact helper are kept here.
    /// </summary>
    public SaveIndividualPracticePersonOnDemand(
      IAppServerDbContext dbContextProvider,
      IInteliChartWebClient inteliChartWebClient,
      IInteliChartLogger logger,
      IVendorPracticeIdService vendorPracticeIdService,
      IContactHelper contactHelper,
      IIcReviewDateService reviewDateService) : base(inteliChartWebClient, logger, reviewDateService)
    {
      _dbContextProvider = dbContextProvider;
      _vendorPracticeIdService = vendorPracticeIdService;
      _contactHelper = contactHelper;
    }

    /// <summary>
    /// This is the entry point for a JSON parameter string. It returns null when either input is
    /// missing, otherwise it deserialises the string and defers to the typed overload.
    /// </summary>
    public override PayloadContext CreatePayload(IcProcessorDto icProcessorDto, string parameters)
    {
      if (icProcessorDto == null || string.IsNullOrEmpty(parameters))
        return null;

      IcSaveIndividualPracticePersonOnDemandRequest request = JsonConvert.DeserializeObject<IcSaveIndividualPracticePersonOnDemandRequest>(parameters);
      return CreatePayload(icProcessorDto, request);
    }

    /// <summary>
    /// This method creates a json payload in response to an existing or new patient being saved
    /// from native Dralano and when called from a processor thread.
    /// </summary>
    public PayloadContext CreatePayload(IcProcessorDto icProcessorDto, IcSaveIndividualPracticePersonOnDemandRequest request)
    {
      // A null PersonId, like a null processor, yields no payload instead of an error.
      if (icProcessorDto == null || request.PersonId == null)
        return null;

      using (ObjectContext dbContext = _dbContextProvider.GetDefaultObjectContext(TraceLocationService.TraceLocation()))
      {
        var personFactory = new cyviRix.Prm.BusinessObject.PersonFactory(dbContext);
        // Only an active person matches, so an unknown or inactive id returns null and no payload
        // is built.
        var person = personFactory.FindFirst("PersonUid = {0} AND Inactive = {1}", request.PersonId, false);
        if (person == null)
          return null;

        // The emergency contact lookup sets this count through its out parameter. The count then
        // decides both how the emergency contact is finished and how the emergency-contact
        // transacted entry is recorded.
        int emergencyContactsCount = 0;
        var dto = new SaveIndividualPracticePersonOnDemandRequest()
        {
          VendorPersonId = person.PersonUid.ToString(),
          VendorModifyDate = DateHelper.StandardDateFormat(DateTime.Now),
          VendorPracticeId = _vendorPracticeIdService.VendorPracticeId(),
          VendorModifyUserId = request.UserId.ToString(),
          PrimaryContact = _contactHelper.GetContact(dbContext, person.PersonUid, ContactDefinitionType.PrimaryContact),
          EmergencyContact = _contactHelper.GetContact(dbContext, person.PersonUid, ContactDefinitionType.EmergencyContact, out emergencyContactsCount),
        };

        // With at least one emergency contact, the phone is cut down to the text between its
        // PhoneNumber tags. With none, the helper's result is replaced by an empty contact DTO.
        if (emergencyContactsCount > 0)
          RemoveXmlFromEmergencyContactPhone(dto);
        else
          dto.EmergencyContact = new ContactDefinitionDto();

        var payloadContext = new PayloadContext(icProcessorDto)
        {
          MessageObjectId = person.PersonUid,
          DiagnosticMessage = CreateDiagnosticMessage(person),
          Payload = dto
        };
        // Tags the payload with the patient uid under this message's name and the "Patient" type.
        payloadContext.AddTransactedIdentifier(payloadContext.MessageName, "Patient", person.PersonUid);
        // This runs while the payload is being built, not after a send, so the emergency-contact
        // entry and review date update happen whether or not a send follows.
        ManageTransactedEmergencyContacts(icProcessorDto, person.PersonUid, emergencyContactsCount);
        return payloadContext;
      }
    }

    /// <summary>
    /// This method is used to send the API payload in response to saving a new or existing patient from native Dralano.
    /// </summary>
    public override PayloadContext Send(IcProcessorDto processorDto, string parameters, bool updateTransactedRow = false)
    {
      if (processorDto == null || string.IsNullOrEmpty(parameters))
        return null;

      // On this path the result object built by ProcessSendError or ProcessSendSuccess is
      // discarded. The outcome reaches the caller only through the returned context and the log
      // lines those methods write.
      PayloadContext payloadContext = base.Send(processorDto, parameters, updateTransactedRow);
      if (payloadContext == null)
        return null;

      if (payloadContext.SendResult != SendResponseResultType.Success)
        ProcessSendError(payloadContext);
      else
        ProcessSendSuccess(payloadContext);

      return payloadContext;
    }

    /// <summary>
    /// This method is used to make an on-demand call to premium portal's SaveIndividualPracticePerson API when a new patient is saved
    /// from native Dralano.
    /// </summary>
    public  (PayloadContext, IcSaveIndividualPracticePersonOnDemandResult) SendOnDemand(IcProcessorDto icProcessorDto, string parameters)
    {
      if (icProcessorDto == null || string.IsNullOrEmpty(parameters))
        return (null, new IcSaveIndividualPracticePersonOnDemandResult 
        { 
          IsSuccess = false, 
          TryAgainLater = false, 
          ErrorMessage = "SaveIndividualPracticePerson call failed due to empty processor or parameters." 
        });

      // Unlike Send, this path always asks the base class to update the transacted row.
      PayloadContext payloadContext = base.Send(icProcessorDto, parameters, updateTransactedRow: true);
      if (payloadContext == null)
        return (null, new IcSaveIndividualPracticePersonOnDemandResult { IsSuccess = false, ErrorMessage = "SaveIndividualPracticePerson call failed, no active person found." });
      // A Success transport result can still come back as a failure when the portal's response
      // body reports Success false.
      IcSaveIndividualPracticePersonOnDemandResult result = payloadContext.SendResult == SendResponseResultType.Success
        ? ProcessSendSuccess(payloadContext)
        : ProcessSendError(payloadContext);

      return (payloadContext, result);
    }

    private IcSaveIndividualPracticePersonOnDemandResult ProcessSendSuccess(PayloadContext payloadContext)
    {
      // Only ArgumentException and JsonException thrown in this block, for example while parsing
      // RawReturn, become a failed result; any other exception propagates to the caller.
      try
      {
        SaveIndividualPracticePersonOnDemandResponse response = ConvertToDto<SaveIndividualPracticePersonOnDemandResponse>(payloadContext.RawReturn);
        if (response.Success)
        {
          return new IcSaveIndividualPracticePersonOnDemandResult
          {
            IsSuccess = response.Success,
          };
        }

        // A response that parses but reports failure is logged with the portal's own error
        // message, which is also returned as ErrorDetails.
        Logger.Instance().ErrorFormat("{0} Failed {1} IsSuccess: {2} {3}", InstanceId, payloadContext.DiagnosticMessage,
          response.Success, response.ErrorMessage);
        return new IcSaveIndividualPracticePersonOnDemandResult
        {
          IsSuccess = response.Success,
          ErrorMessage = "New Dralano patient (practice person) did not save successfully to Premium Portal.",
          ErrorDetails = response.ErrorMessage,
        };
      }
      catch (Exception ex) when (ex is System.ArgumentException || ex is JsonException)
      {
        Logger.Instance().Error(InstanceId + " SaveIndividualPracticePersonOnDemandResponse Error", ex);
        return new IcSaveIndividualPracticePersonOnDemandResult
        {
          IsSuccess = false,
          ErrorMessage = "New Dralano patient (practice person) did not save successfully to Premium Portal.",
          ErrorDetails = "Exception: " + ex.Message,
        };
      }
    }

    private IcSaveIndividualPracticePersonOnDemandResult ProcessSendError(PayloadContext payloadContext)
    {
      IcSaveIndividualPracticePersonOnDemandResult result;
      // TryAgainLater breaks out to the shared log line and return. NotAuthorized and every other
      // result return directly, so only the retryable case is logged here, and only it sets
      // TryAgainLater true.
      switch (payloadContext.SendResult)
      {
        case SendResponseResultType.TryAgainLater:
          result = new IcSaveIndividualPracticePersonOnDemandResult
          {
            IsSuccess = false,
            TryAgainLater = true,
            ErrorMessage = "Portal not available, try again later."
          };
          break;
        case SendResponseResultType.NotAuthorized:
          return new IcSaveIndividualPracticePersonOnDemandResult
          {
            IsSuccess = false,
            TryAgainLater = false,
            ErrorMessage = "Not authorized, unable to validate that new Dralano patient (practice person) was saved by Premium Portal.",
            ErrorDetails = payloadContext.RawReturn,
          };
        default:
          return new IcSaveIndividualPracticePersonOnDemandResult
          {
            IsSuccess = false,
            TryAgainLater = false,
            ErrorMessage = "Unable to validate that new Dralano patient (practice person) was saved by Premium Portal.",
            ErrorDetails = payloadContext.RawReturn,
          };
      }

      Logger.Instance().ErrorFormat("{0} Failed {1} TryAgainLater: {2} ErrorMessage: {3}", InstanceId, payloadContext.DiagnosticMessage,
        result.TryAgainLater, result.ErrorMessage);
      return result;
    }

    private static string CreateDiagnosticMessage(cyviRix.Prm.BusinessObject.Person person)
    {
      // Example: ExternalID P7, LastName L and FirstName F give "PatientID(P7) Name(L, F)".
      return "PatientID(" + person.PatientPerson.ExternalID + ") Name(" + person.LastName +", "+ person.FirstName + ")";
    }

    /// <summary>
    /// Only the first PhoneNumber tag pair is used. In
    /// "&lt;x&gt;&lt;PhoneNumber&gt;5551234&lt;/PhoneNumber&gt;&lt;/x&gt;", startIndex is 3 and the
    /// content starts at 3 + 13 = 16. endIndex is 23, so Substring(16, 7) yields "5551234". The
    /// phone is left unchanged when the opening tag is missing, the closing tag is missing or comes
    /// before it, or the tags enclose nothing.
    /// </summary>
    private static void RemoveXmlFromEmergencyContactPhone(SaveIndividualPracticePersonOnDemandRequest dto)
    {
      if (string.IsNullOrEmpty(dto.EmergencyContact?.Phone))
        return;

      var value = dto.EmergencyContact.Phone;
      var startIndex = value.IndexOf("<PhoneNumber>");
      int endIndex = value.IndexOf("</PhoneNumber>");
      if (startIndex < 0 || endIndex < startIndex 
        || startIndex + "<PhoneNumber>".Length == endIndex)
        return;
      
      dto.EmergencyContact.Phone = value.Substring(startIndex + "<PhoneNumber>".Length, endIndex - (startIndex + "<PhoneNumber>".Length));
    }

    /// <summary>
    /// Records a second transacted entry for the patient under "SentEmergencyContact". With
    /// contacts, it is marked locally rejected with the count as its text, for example "2". Without
    /// any, it is marked Success and flagged for deletion. Either way it is passed to
    /// UpdateReviewDate with the current UTC time.
    /// </summary>
    private void ManageTransactedEmergencyContacts(IcProcessorDto icProcessorDto, Guid patientUid, int contactCount)
    {
      var transacted = new PayloadContext(icProcessorDto);
      if (contactCount > 0)
      {
        transacted.SetLocalRejected($"{contactCount}");
      }
      else
      {
        transacted.SendResult = SendResponseResultType.Success;
        transacted.DeleteIcTransacted = true;
      }

      transacted.AddTransactedIdentifier("SentEmergencyContact", "Patient", patientUid);
      UpdateReviewDate(transacted, DateTime.UtcNow);
    }
  }
}
