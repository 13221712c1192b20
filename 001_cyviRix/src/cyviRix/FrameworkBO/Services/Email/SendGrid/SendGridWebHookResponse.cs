/*
 * Parses one SendGrid webhook event JSON into an EmailStatusChangeRequest and collects validation
 * messages. Process must run after construction, since it creates Errors and StatusChangeRequest;
 * until then IsValid is false. Each Eval method reads one field, then either writes it into the
 * request or appends an error, and none of them stops the others, so one call can report several
 * errors. The group id and the reason are read only for statuses that carry them. The tracking
 * lookup that supplies the callback runs last, and only if no error was recorded.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using cyviRix.Framework.Util;
using cyviRix.FrameworkBO.Repositories.Interfaces;
using cyviRix.FrameworkBO.Repositories.Models;
using cyviRix.FrameworkBO.Services.Email;
using cyviRix.FrameworkBO.Services.Email.Models;

namespace cyviRix.FrameworkBO.Services.Email.SendGrid {
  public class SendGridWebHookResponse : ISendGridWebHookResponse {

    private readonly IEmailTrackingService _emailTrackingService;
    private readonly IEmailUnsubscribeGroupRepository _emailUnsubscribeGroupRepository;

    internal SendGridWebHookResponse(IEmailTrackingService emailTrackingService
      , IEmailUnsubscribeGroupRepository emailUnsubscribeGroupRepository
      , string rawJson) {
      _emailTrackingService = emailTrackingService;
      _emailUnsubscribeGroupRepository = emailUnsubscribeGroupRepository;
      this.RawJson = rawJson;
    }

    /// <summary>
    /// Both collections are recreated here, so a repeated call re-parses from scratch instead of
    /// adding to earlier results.
    /// </summary>
    internal void Process() {
      this.Errors = new List<string>();
      this.StatusChangeRequest = new EmailStatusChangeRequest();

      if (String.IsNullOrEmpty(this.RawJson)) {
        this.Errors.Add("ResponseString is not in a valid format");
        return;
      }

      // A Newtonsoft JObject accessed dynamically returns null for a missing property. That is why
      // each Eval method starts with a null check.
      dynamic result = JsonConvert.DeserializeObject(this.RawJson);
      this.EvalEmailTrackingUid(result.PrmEmailTrackingUid);
      this.EvalEmailAddress(result.email);
      // The @ prefix is needed because event is a C# keyword.
      this.EvalStatus(result.@event);
      this.EvalProviderProcessedTime(result.timestamp);

      if (this.StatusChangeRequest.Status == EmailStatusEnum.Group_Unsubscribe
        || this.StatusChangeRequest.Status == EmailStatusEnum.Group_Resubscribe
        || this.StatusChangeRequest.Status == EmailStatusEnum.Dropped) {
        this.EvalStatusExtension(result.asm_group_id);
      }
      if (this.StatusChangeRequest.Status == EmailStatusEnum.Dropped
        || this.StatusChangeRequest.Status == EmailStatusEnum.Bounce) {
        this.EvalReason(result.reason);
      }
      if (this.Errors.Count == 0) {
        this.EvalActualTrackingRecordAndSetupCallback();
      }
    }

    private void EvalProviderProcessedTime(dynamic timestampObject) {
      if (timestampObject == null) {
        // A missing timestamp is not an error; the server's current local time is used instead.
        this.StatusChangeRequest.ProviderProcessedTime = DateTime.Now;
        return;
      }

      long timeStamp = 0;
      if (!Int64.TryParse(timestampObject.ToString(), out timeStamp)) {
        this.Errors.Add("TimeStampObject is not in a valid format");
        return;
      }

      // The value is read as Unix seconds and converted to the server's local time zone; for
      // example, 3600 is one hour after the Unix epoch.
      this.StatusChangeRequest.ProviderProcessedTime = DateTimeOffset.FromUnixTimeSeconds(timeStamp).LocalDateTime;
    }

    private void EvalReason(dynamic reasonObject) {
      // An absent reason is allowed and becomes empty, but a reason that is present and empty is
      // an error.
      if (reasonObject == null) {
        this.StatusChangeRequest.Reason = String.Empty;
        return;
      }
      if (String.IsNullOrEmpty(reasonObject.ToString())) {
        this.Errors.Add("ReasonObject is not in a valid format");
        return;
      }

      this.StatusChangeRequest.Reason = reasonObject.ToString();
    }

    private void EvalEmailTrackingUid(dynamic prmEmailTrackingUidObject) {
      if (prmEmailTrackingUidObject == null) {
        this.Errors.Add("PrmEmailTrackingUid is not in a valid format");
        return;
      }
      if (String.IsNullOrEmpty(prmEmailTrackingUidObject.ToString())) {
        this.Errors.Add("PrmEmailTrackingUid is not in a valid format");
        return;
      }
      Guid prmEmailTrackingUidGuid;
      if (!Guid.TryParse(prmEmailTrackingUidObject.ToString(), out prmEmailTrackingUidGuid)) {
        this.Errors.Add($@"PrmEmailTrackingUid: {prmEmailTrackingUidObject.ToString()} is not in a valid format (cannot cast to Guid)");
        return;
      }
      this.StatusChangeRequest.EmailTrackingUid = prmEmailTrackingUidGuid;
    }

    private void EvalEmailAddress(dynamic emailObject) {
      if (emailObject == null) {
        this.Errors.Add("Email is not in a valid format");
        return;
      }
      if (String.IsNullOrEmpty(emailObject.ToString())) {
        this.Errors.Add("Email is not in a valid format");
        return;
      }
      // An address that fails validation is recorded as an error but is still stored in the
      // request, because there is no return here.
      if (!new EmailAddressValidator().IsValid(emailObject.ToString())) {
        this.Errors.Add("Email does not validate");
      }
      this.StatusChangeRequest.EmailAddress = emailObject.ToString();
    }

    private void EvalStatus(dynamic statusObject) {
      if (statusObject == null) {
        this.Errors.Add("Status is not in a valid format");
        return;
      }
      if (String.IsNullOrEmpty(statusObject.ToString())) {
        this.Errors.Add("Status is not in a valid format");
        return;
      }
      EmailStatusEnum statusEnum = EmailStatusEnum.None;
      EmailStatusEnum tempEnum;
      // Parsing ignores case, so "bounce" matches Bounce. Names that do not parse, and the None
      // value itself, end up as None and are rejected below.
      statusEnum = Enum.TryParse<EmailStatusEnum>(statusObject.ToString(), true, out tempEnum) ? tempEnum : EmailStatusEnum.None;

      if (statusEnum == EmailStatusEnum.None) {
        this.Errors.Add($@"Status is undenfined");
        return;
      }
      this.StatusChangeRequest.Status = statusEnum;
    }

    private void EvalStatusExtension(dynamic statusExtensionObject) {
      if (statusExtensionObject == null) {
        this.Errors.Add("Status Extension is not in a valid format");
        return;
      }
      if (String.IsNullOrEmpty(statusExtensionObject.ToString())) {
        this.Errors.Add("Status Extension is not in a valid format");
        return;
      }
      int referenceId;
      // The id is parsed and then turned back into a string for the lookup, which normalises it;
      // for example, "042" becomes 42 and is looked up as "42".
      if(!Int32.TryParse(statusExtensionObject.ToString(), out referenceId)) {
        this.Errors.Add("Status Extension cannot be converted to int");
        return;
      }

      EmailUnsubscribeGroupDto group = _emailUnsubscribeGroupRepository.ReadByReferenceId(referenceId.ToString());
      // An id with no stored group is not an error. NotificationSendGroup is simply left unset.
      if (group == null) {
        return;
      }
      this.StatusChangeRequest.NotificationSendGroup = group.NotificationSendGroup;
    }

    private void EvalActualTrackingRecordAndSetupCallback() {
      // A null callback means no tracking record matched the uid. This is recorded as an error so
      // that IsValid turns false.
      this.StatusChangeRequest.CallbackDefinition = this._emailTrackingService.GetListenerNotification(this.StatusChangeRequest.EmailTrackingUid);
      if (this.StatusChangeRequest.CallbackDefinition == null) {
        this.Errors.Add("Email Tracking Record Not Found");
      }
    }

    public String RawJson { get; }
    /// <summary>
    /// Errors is null before Process runs, so this is false until the event has been parsed
    /// cleanly.
    /// </summary>
    public Boolean IsValid { get { return this.Errors != null && this.Errors.Count == 0; } }
    public List<String> Errors { get; private set; }

    public EmailStatusChangeRequest StatusChangeRequest { get; private set; }
    /// <summary>
    /// Set by callers after dispatching the request; this class never reads or writes it.
    /// </summary>
    public Boolean HasBeenSentToNotificationListener { get; set; }
  }
}
