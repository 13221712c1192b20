/*
 * Connects the practice system to a remote telehealth web API, and also sends patient e-mail
 * through the notification service. Each HTTP call builds a fresh HttpClient and a URL from the
 * configured server, product id and client id, posts a request (mostly with a Json.NET body) and
 * blocks on the response. Non-success statuses are thrown, so a single catch block logs them,
 * files an error report and returns a failure. RefreshClientRegistration saves the API key that
 * the other calls attach, and SendTelehealthAppointment creates the encounter that the participant
 * and cancel calls refer to.
 */
using AppService.Frameworks.Validation;
using cyviRix.Framework;
using cyviRix.Framework.CustomAttributes;
using cyviRix.Framework.Interfaces;
using cyviRix.Framework.Types;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.Services.Notifications;
using cyviRix.FrameworkBO.Services.Notifications.Interfaces;
using cyviRix.FrameworkBO.Services.Notifications.Models;
using cyviRix.FrameworkBO.ServerLogging;
using cyviRix.FrameworkBO.ServerLogging.Interfaces;
using cyviRix.Prm.BusinessObject;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Dynamic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Mail;
using System.Text;
using Neo.Core;
using cyviRix.Framework.Context;

namespace cyviRix.FrameworkBO.Util
{
    /// <summary>
    /// The injected services and the fixed URL segments are the only state; the product id and
    /// controller names feed FormatTelehealthUrl and the DTOs, and no per-call data is kept between
    /// calls.
    /// </summary>
    [JobDependencyInjection]
    public class DralerexTelehealthServiceTransmission : IDralerexTelehealthServiceTransmission
    {
        /// <summary>
        /// Supplies the server URL, the client id and the stored API key, and persists the key
        /// returned by registration.
        /// </summary>
        private readonly IDralerexTelehealthConfigService _dralerexTelehealthConfigService;
        private readonly IAuditService _auditService;
        /// <summary>
        /// Supplies the billing client id, the portal payment flag, the payment URL, the copay and
        /// the balance that fill an encounter's billing block.
        /// </summary>
        private readonly IDralerexTelehealthAppointmentPaymentService _dralerexTelehealthAppointmentPaymentService;
        /// <summary>
        /// Every failure path of the HTTP methods writes its full message here through Instance().
        /// </summary>
        private readonly ITelehealthLogger _logger;

        /// <summary>
        /// Sent as a path segment of every telehealth URL and as ProductReferenceId in the client,
        /// SMS, participant and encounter DTOs.
        /// </summary>
        protected const string _productId = "DRALANO";
        protected INotificationSendingService _notificationSendingService;
        /// <summary>
        /// This and the controller names below are path segments; FormatTelehealthUrl places them
        /// after the server URL, with the product id and client id in between.
        /// </summary>
        protected string _urlStart = "api/v1";
        protected string _urlSMSController = "SMS";
        protected string _urlAccountController = "Client";
        protected string _urlEncounterController = "Encounter";
        protected string _urlActivityController = "Activity";
        protected string _urlClientCustomizationController = "ClientCustomization";
        protected string _urlParticipantController = "Participant";
        /// <summary>
        /// Used only by CollectUsage; unlike the other controller names it is lowercase, and it is
        /// sent exactly as written.
        /// </summary>
        protected string _urlusageController = "usage";

        public DralerexTelehealthServiceTransmission(IDralerexTelehealthConfigService dralerexTelehealthConfigService, INotificationSendingService notificationSendingService, IAuditService auditService, IDralerexTelehealthAppointmentPaymentService dralerexTelehealthAppointmentPaymentService, ITelehealthLogger logger)
        {
            _notificationSendingService = notificationSendingService;
            _dralerexTelehealthConfigService = dralerexTelehealthConfigService;
            _auditService = auditService;
            _dralerexTelehealthAppointmentPaymentService = dralerexTelehealthAppointmentPaymentService;
            _logger = logger;
        }

       /// <summary>
       /// Sends HTML content to one person by e-mail only, in the patient-message send group. On
       /// success the notification service's own result is returned unchanged; on failure a new
       /// failure result carries only the first error the service reported.
       /// </summary>
       public CommandResult<NotificationStatus> SendEmail(Guid personUid, string subject, string content)
        {
            var notificationRequest = new NotificationRequest()
            {
                Details = new NotificationDetails()
                {
                    NotificationRecipientIdentifier = new PrmEntityIdentifier(personUid, PrmEntityIdentifierType.Person),
                    SendingPrmUserUid = Guid.Empty,
                    DocumentGenerationDetails = null, // no document being generated, just sending text message
                    SendGroup = NotificationSendGroup.PatientMessage
                },
                Permissions = new NotificationPermissions()
                {
                    SendEmailIfConfigured = true,
                    SendSmsIfConfigiured = false // sending notification SMS would try to generate a code, we just want to send message
                },
                Content = new NotificationContent()
                {
                    HtmlContent = content,
                    Subject = subject,
                }
            };

            var sendStatus = _notificationSendingService.SendNotification(notificationRequest);

            if (sendStatus.IsSuccess)
            {
                return sendStatus;
            }

            return CommandResult.Failure<NotificationStatus>(sendStatus.GetFirstError(), null);
        }

        /// <summary>
        /// Format Url based on client configuration and Controller/Verb
        /// </summary>
        /// <param name="oc">object context</param>
        /// <param name="controller">target controller (AccountController or SMSController or EncounterController)</param>
        /// <param name="verb">target action verb (Add or Send or ...)</param>
        /// <returns>Target url</returns>
        public string FormatTelehealthUrl(ObjectContext oc, string controller, string verb)
        {
            // Both values are read from configuration on every call and used as stored. Example:
            // server URL S and client id C1, with controller SMS and verb send, give
            // S/api/v1/<product id>/C1/SMS/send; a trailing slash on S would produce a double
            // slash.
            var url = _dralerexTelehealthConfigService.GetTelehealthServerUrl(oc);
            var clientId = _dralerexTelehealthConfigService.GetSalesforceClientId(oc);

            return $"{url}/{_urlStart}/{_productId}/{clientId}/{controller}/{verb}";
        }

        /// <summary>
        /// Send Call phone number for SMS
        /// </summary>
        /// <param name="objectContext">object context</param>
        /// <param name="toPhoneNumber">phone number to send text to</param>
        /// <param name="content">message to send</param>
        /// <returns></returns>
        public CommandResult SendSMS(ObjectContext objectContext, string toPhoneNumber, string content)
        {
            // Starts empty so that the message built in the catch shows a blank URL when the
            // failure happens before the URL is formatted, for instance in GetHttpClient or the
            // client id lookup.
            string url = "";
            try
            {
                var client = GetHttpClient();
                // The client id goes both into this body and into the URL path built below.
                var smsDto = new SMSMessageDto()
                {
                    ProductReferenceId = _productId,
                    SalesforceClientId = _dralerexTelehealthConfigService.GetSalesforceClientId(objectContext),
                    ToPhoneNumber = toPhoneNumber,
                    Body = content
                };

                url = FormatTelehealthUrl(objectContext, _urlSMSController, "send");
                var request = new HttpRequestMessage(HttpMethod.Post, url);
                // Throws when no API key is stored; that exception lands in the catch below, so an
                // unregistered client gets a failure result and no HTTP request is sent.
                AddTelehealthApiKeyToRequest(objectContext, request);

                var jsonRequest = JsonConvert.SerializeObject(smsDto);
                request.Content = new StringContent(jsonRequest, Encoding.UTF8, "application/json");

                // Blocks on the async send; transport errors and timeouts surface here as an
                // AggregateException and go to the catch.
                var httpResult = client.SendAsync(request).Result;

                if (httpResult.IsSuccessStatusCode)
                {
                    return CommandResult.Success();
                }
                else
                {
                    // A non-success status becomes an exception holding the status name plus the
                    // response body, or the reason phrase when there is no content. Example: a 401
                    // with body 'bad key' gives '[Telehealth] Result code: Unauthorized', a
                    // newline, then 'bad key'.
                    string message = null;
                    message = "[Telehealth] Result code: " + httpResult.StatusCode.ToString();
                    if (httpResult.Content != null)
                    {
                        message = message + Environment.NewLine + httpResult.Content.ReadAsStringAsync().Result;
                    }
                    else
                    {
                        message = message + Environment.NewLine + "Reason: " + httpResult.ReasonPhrase;
                    }

                    throw new Exception(message);
                }
            }
            catch (Exception ex)
            {
                // Every failure ends here. The full text goes to the log and to the error report,
                // and the caller receives a failure result instead of an exception.
                string emsg = FormatErrorMessage("[Telehealth] Failed to send SMS message", url, ex);
                _logger.Instance().Error(emsg, ex);
                AddToErrorReport(objectContext, emsg, ex, new System.Diagnostics.StackTrace(true));
                return CommandResult.Failure(emsg);
            }
        }

        /// <summary>
        /// Adds/Refreshes registration of client with telehealth web api.
        /// Currently, this must be done upon activation of a telehealth client.
        /// </summary>
        /// <param name="objectContext">object context</param>
        public bool RefreshClientRegistration(ObjectContext objectContext)
        {
            string url = "";
            try
            {
                // No ApiKey header is added in this method; this call is what produces the key
                // that the later calls attach through AddTelehealthApiKeyToRequest.
                var client = GetHttpClient();
                // Throws for a null context, and that exception is caught below, so the method
                // returns false.
                var clientDto = GetClientDto(objectContext);

                url = FormatTelehealthUrl(objectContext, _urlAccountController, "add");
                var request = new HttpRequestMessage(HttpMethod.Post, url);
                var jsonRequest = JsonConvert.SerializeObject(clientDto);
                request.Content = new StringContent(jsonRequest, Encoding.UTF8, "application/json");

                var httpResult = client.SendAsync(request).Result;

                if (httpResult.IsSuccessStatusCode)
                {
                    // The success body is taken as the raw API key, with no JSON parsing, and is
                    // saved through the config service for the other calls to read.
                    var apiKey = httpResult.Content.ReadAsStringAsync().Result;
                    if (!string.IsNullOrEmpty(apiKey))
                    {
                        _dralerexTelehealthConfigService.SaveTelehealthApiKey(objectContext, apiKey);
                        return true;
                    }
                }

                // Reached on a non-success status and also on a success with an empty body. In the
                // second case the message shows a success code such as OK followed by an empty
                // line, and the method still ends in the catch and returns false.
                string message = null;
                message = "[Telehealth] Result code: " + httpResult.StatusCode.ToString();
                if (httpResult.Content != null)
                {
                    message = message + Environment.NewLine + httpResult.Content.ReadAsStringAsync().Result;
                }
                else
                {
                    message = message + Environment.NewLine + "Reason: " + httpResult.ReasonPhrase;
                }

                throw new Exception(message);
            }
            catch (Exception ex)
            {
                string emsg = FormatErrorMessage("[Telehealth] Failed to send Client Registration message", url, ex);
                _logger.Instance().Error(emsg, ex);
                AddToErrorReport(objectContext, emsg, ex, new System.Diagnostics.StackTrace(true));
                // Unlike the other calls, failure here is reported only as false, so the reason is
                // found only in the log and the error report.
                return false;
            }
        }

        /// <summary>
        /// Entry point for sending an appointment with client and patient info to telehealth web api.
        /// This is the initial "Invite".
        /// </summary>
        /// <param name="objectContext"></param>
        /// <param name="appointmentUid"></param>
        public CommandResult<string> SendTelehealthAppointment(ObjectContext objectContext, Guid appointmentUid)
        {
            // Stays empty unless the call succeeds; the response body is then passed back unparsed
            // as the success value.
            string jsonResult = string.Empty;
            string url = "";
            try
            {
                var client = GetHttpClient();

                var clientDto = GetClientDto(objectContext);
                // Any exception while loading or mapping the appointment, patient or payment data
                // is caught below and becomes a failure result that names the appointment uid.
                var appt = new AppointmentFactory(objectContext).FindObject(appointmentUid);
                var encounterDto = GetEncounterDto(appt, clientDto);

                url = FormatTelehealthUrl(objectContext, _urlEncounterController, "add");
                var request = new HttpRequestMessage(HttpMethod.Post, url);

                // Attached after the URL is set, so a missing key still shows the target URL in
                // the error text.
                AddTelehealthApiKeyToRequest(objectContext, request);
                var jsonRequest = JsonConvert.SerializeObject(encounterDto);
                request.Content = new StringContent(jsonRequest, Encoding.UTF8, "application/json");

                var httpResult = client.SendAsync(request).Result;

                if (httpResult.IsSuccessStatusCode)
                {
                    // The encounter response is returned as raw JSON text; callers must parse it
                    // themselves.
                    jsonResult = httpResult.Content.ReadAsStringAsync().Result;
                }
                else
                {
                    string message = null;
                    message = "Result code: " + httpResult.StatusCode.ToString();
                    if (httpResult.Content != null)
                    {
                        message = message + Environment.NewLine + httpResult.Content.ReadAsStringAsync().Result;
                    }
                    else
                    {
                        message = message + Environment.NewLine + "Reason: " + httpResult.ReasonPhrase;
                    }

                    // Thrown so that the catch handles status failures and transport errors in one
                    // place.
                    throw new Exception(message);
                }
            }
            catch (Exception ex)
            {
                string emsg = FormatErrorMessage("Failed to send AppointmentUid = " + appointmentUid.ToString(), url, ex);
                _logger.Instance().Error(emsg, ex);
                AddToErrorReport(objectContext, emsg, ex, new System.Diagnostics.StackTrace(true));
                return CommandResult.Failure<string>(emsg);
            }

            return CommandResult.Success<string>(jsonResult);
        }

        /// <summary>
        /// Entry point for sending a cancel appointment to telehealth web api.
        /// </summary>
        /// <param name="objectContext"></param>
        /// <param name="appointmentUid"></param>
        public CommandResult SendTelehealthAppointmentCancel(ObjectContext objectContext, Guid appointmentUid)
        {
            string jsonResult = string.Empty;
            string url = "";
            try
            {
                var client = GetHttpClient();

                var clientDto = GetClientDto(objectContext);

                // An empty verb makes the URL end with 'Encounter/'. Appending the uid then gives
                // .../Encounter/<appointment uid>/encounter-canceled, the same uid that
                // GetEncounterDto sends as EncounterReferenceId.
                url = FormatTelehealthUrl(objectContext, _urlEncounterController, "");
                url = url + appointmentUid.ToString() + "/encounter-canceled";

                // The cancel post carries no body; the encounter is identified only by the path.
                var request = new HttpRequestMessage(HttpMethod.Post, url);

                AddTelehealthApiKeyToRequest(objectContext, request);

                var httpResult = client.SendAsync(request).Result;

                if (httpResult.IsSuccessStatusCode)
                {
                    return CommandResult.Success();
                }
                else
                {
                    string message = null;
                    message = "[Telehealth] Result code: " + httpResult.StatusCode.ToString();
                    if (httpResult.Content != null)
                    {
                        message = message + Environment.NewLine + httpResult.Content.ReadAsStringAsync().Result;
                    }
                    else
                    {
                        message = message + Environment.NewLine + "Reason: " + httpResult.ReasonPhrase;
                    }

                    throw new Exception(message);
                }
            }
            catch (Exception ex)
            {
                string emsg = FormatErrorMessage("[Telehealth] Failed to send AppointmentUid = " + appointmentUid.ToString(), url, ex);
                _logger.Instance().Error(emsg, ex);
                AddToErrorReport(objectContext, emsg, ex, new System.Diagnostics.StackTrace(true));
                return CommandResult.Failure<string>(emsg);
            }
        }

        /// <summary>
        /// Entry point for uninviting a participant through telehealth web api.
        /// The encounter must already exist.
        /// </summary>
        /// <param name="objectContext"></param>
        /// <param name="appointmentTelehealthParticipantUid"></param>
        /// <returns></returns>
        public CommandResult<string> SendTelehealthAppointmentParticipantUninvited(ObjectContext objectContext, Guid appointmentTelehealthParticipantUid)
        {
            string jsonResult = string.Empty;
            string url = "";
            try
            {
                var client = GetHttpClient();

                // Loads the telehealth participant record; its appointment and participant uids
                // identify the invitation on the remote side.
                var participant = new AppointmentTelehealthParticipantFactory(objectContext).FindObject(appointmentTelehealthParticipantUid);

                var uninviteParticipantDto = GetUninviteParticipantRequestDto(participant);

                // Uninvite is posted to the Encounter controller, whereas adding a participant
                // goes to the Participant controller.
                url = FormatTelehealthUrl(objectContext, _urlEncounterController, "uninvite");
                var request = new HttpRequestMessage(HttpMethod.Post, url);

                AddTelehealthApiKeyToRequest(objectContext, request);
                var jsonRequest = JsonConvert.SerializeObject(uninviteParticipantDto);
                request.Content = new StringContent(jsonRequest, Encoding.UTF8, "application/json");

                var httpResult = client.SendAsync(request).Result;

                if (httpResult.IsSuccessStatusCode)
                {
                    // On success the response body is returned unparsed as the success value.
                    jsonResult = httpResult.Content.ReadAsStringAsync().Result;
                }
                else
                {
                    string message = null;
                    message = "[Telehealth] Result code: " + httpResult.StatusCode.ToString();
                    if (httpResult.Content != null)
                    {
                        message = message + Environment.NewLine + httpResult.Content.ReadAsStringAsync().Result;
                    }
                    else
                    {
                        message = message + Environment.NewLine + "Reason: " + httpResult.ReasonPhrase;
                    }

                    throw new Exception(message);
                }
            }
            catch (Exception ex)
            {
                // The failure text names the participant record uid that the caller passed in, not
                // the remote participant reference id.
                string emsg = FormatErrorMessage("[Telehealth] Failed to send AppointmentTelehealthParticipantUid = " + appointmentTelehealthParticipantUid.ToString(), url, ex);
                _logger.Instance().Error(emsg, ex);
                AddToErrorReport(objectContext, emsg, ex, new System.Diagnostics.StackTrace(true));
                return CommandResult.Failure<string>(emsg);
            }

            return CommandResult.Success<string>(jsonResult);
        }

        /// <summary>
        /// Entry point for sending a advanced participant to telehealth web api.
        /// The encounter must already exist.
        /// This is NOT the initial "Invite". If the encounter's first "Invite" to be sent using SendTelehealthAppointment(ObjectContext, Guid)
        /// </summary>
        /// <param name="objectContext"></param>
        /// <param name="appointmentTelehealthParticipantUid"></param>
        /// <returns></returns>
        public CommandResult<string> SendTelehealthAppointmentParticipant(ObjectContext objectContext, Guid appointmentTelehealthParticipantUid)
        {
            string jsonResult = string.Empty;
            string url = "";
            try
            {
                var client = GetHttpClient();

                var participant = new AppointmentTelehealthParticipantFactory(objectContext).FindObject(appointmentTelehealthParticipantUid);

                // Unlike the initial invite, this sends no birth date, zip code or billing data,
                // only the encounter reference, the participant uid and the participant's name.
                var participantDto = GetAddParticipantDto(participant);

                url = FormatTelehealthUrl(objectContext, _urlParticipantController, "add");
                var request = new HttpRequestMessage(HttpMethod.Post, url);

                AddTelehealthApiKeyToRequest(objectContext, request);
                var jsonRequest = JsonConvert.SerializeObject(participantDto);
                request.Content = new StringContent(jsonRequest, Encoding.UTF8, "application/json");

                var httpResult = client.SendAsync(request).Result;

                if (httpResult.IsSuccessStatusCode)
                {
                    // The response body is returned as raw JSON for the caller to interpret.
                    jsonResult = httpResult.Content.ReadAsStringAsync().Result;
                }
                else
                {
                    string message = null;
                    message = "[Telehealth] Result code: " + httpResult.StatusCode.ToString();
                    if (httpResult.Content != null)
                    {
                        message = message + Environment.NewLine + httpResult.Content.ReadAsStringAsync().Result;
                    }
                    else
                    {
                        message = message + Environment.NewLine + "Reason: " + httpResult.ReasonPhrase;
                    }

                    throw new Exception(message);
                }
            }
            catch (Exception ex)
            {
                string emsg = FormatErrorMessage("[Telehealth] Failed to send AppointmentTelehealthParticipantUid = " + appointmentTelehealthParticipantUid.ToString(), url, ex);
                _logger.Instance().Error(emsg, ex);
                AddToErrorReport(objectContext, emsg, ex, new System.Diagnostics.StackTrace(true));
                return CommandResult.Failure<string>(emsg);
            }

            return CommandResult.Success<string>(jsonResult);
        }

        /// <summary>
        /// Reads the key from configuration on each call and adds it as an 'ApiKey' header. A null
        /// or empty key throws by default; with throwIfMissing false the method returns false and
        /// leaves the request untouched; otherwise it returns true after adding the header. Every
        /// caller in this class uses the throwing default.
        /// </summary>
        public bool AddTelehealthApiKeyToRequest(ObjectContext objectContext, HttpRequestMessage request, bool throwIfMissing = true)
        {
            var apikey = _dralerexTelehealthConfigService.GetTelehealthApiKey(objectContext);
            if (string.IsNullOrEmpty(apikey))
            {
                if (throwIfMissing)
                {
                    throw new Exception("[Telehealth] Missing Telehealth ApiKey. Client may not be properly registered");
                }
                else
                {
                    return false;
                }
            }
            request.Headers.Add("ApiKey", apikey);

            return true;
        }

        /// <summary>
        /// Builds a multi-line text: the local message, then 'URL: ' with the url (blank if the URL
        /// was not yet formatted), then 'ERROR: ' with the exception message when that message is
        /// non-empty, then ex.ToString(), which repeats the message with the type and stack trace.
        /// </summary>
        public string FormatErrorMessage(string localMessage, string url, Exception ex)
        {
            string emsg = localMessage + Environment.NewLine;
            emsg = emsg + "URL: " + url;
            if (!string.IsNullOrEmpty(ex.Message))
            {
                emsg = emsg + Environment.NewLine + "ERROR: " + ex.Message;
            }

            emsg = emsg + Environment.NewLine + ex.ToString();

            return emsg;
        }

        /// <summary>
        /// Opens a database context on the server and database of the object context's data store,
        /// then reports the exception and the captured stack trace under a fixed telehealth label.
        /// </summary>
        public void AddToErrorReport(ObjectContext oc, string message, Exception ex, StackTrace stackTrace)
        {
            var dbContext = new DBContext(oc.DbDataStore.DatabaseServer, oc.DbDataStore.Database);
            ErrorReport.ReportException(dbContext, ex, stackTrace, "[Telehealth] Teleheath server communication exception", null);
        }

        /// <summary>
        /// map appointment into EncounterDto
        /// </summary>
        /// <param name="appt"></param>
        /// <param name="clientDto"></param>
        /// <returns></returns>
        public EncounterDto GetEncounterDto(Prm.BusinessObject.Appointment appt, ClientDto clientDto)
        {
            // The billing client id comes from the payment service, separate from clientDto's
            // client id, and is used only to build the billing redirect URL.
            string clientId = _dralerexTelehealthAppointmentPaymentService.GetClientId(appt.Context);
            #region appointment data
            // The patient is sent as the encounter's participant, keyed by the patient uid.
            // Birthdate must have a value, because .Value throws when it is null. The zip comes
            // from Address1 when that zip is non-empty, otherwise from Address2, which may be
            // null; for example, an empty Address1 zip and an Address2 zip of '12345' give
            // '12345'.
            var participantDto = new ParticipantDto()
            {
                ParticipantReferenceId = appt.PatientUid.ToString(),
                FirstName = appt.Patient.Person.FirstName,
                LastName = appt.Patient.Person.LastName,
                DOB = appt.Patient.Person.Birthdate.Value,
                ZipCode = string.IsNullOrEmpty(appt.Patient.Person.Address1?.Zip) ? appt.Patient.Person.Address2?.Zip : appt.Patient.Person.Address1?.Zip, // added Zip check to prevent NRE
                SalesforceClientId = clientDto.SalesforceClientId,
                ProductReferenceId = _productId
            };

            // When portal payments are off, no payment lookups run: the redirect URL is null and
            // both amounts are 0. When they are on, a null copay becomes 0, because ?? binds
            // tighter than ?:. For example, payments enabled with no copay on file gives a copay
            // of 0 but still sends the looked-up balance.
            bool IsPaymentEnabled = _dralerexTelehealthAppointmentPaymentService.GetPatientPortalPaymentsEnabled(appt.Context);
            string billingRedirectUrl = IsPaymentEnabled ? _dralerexTelehealthAppointmentPaymentService.GetUrl(clientId, appt.AppointmentUid) : null;
            decimal billingCoPayAmount = IsPaymentEnabled ? _dralerexTelehealthAppointmentPaymentService.GetPatientCopay(appt) ?? 0 : 0;
            decimal billingBalance = IsPaymentEnabled ? _dralerexTelehealthAppointmentPaymentService.GetPatientBalance(appt) : 0;
            var encounterBilling = new EncounterBillingDto()
            {
                BillingRedirectUrl = billingRedirectUrl,
                BillingCoPayAmount = billingCoPayAmount,
                BillingBalance = billingBalance
            }; 
            #endregion

            // The appointment uid becomes the encounter reference id; the cancel, add-participant
            // and uninvite calls use that same uid to address this encounter.
            // ParticipantIsRequired is sent as false.
            var dto = new EncounterDto()
            {
                EncounterReferenceId = appt.AppointmentUid.ToString(),
                EncounterStart = appt.StartDateTime,
                SalesforceClientId = clientDto.SalesforceClientId,
                ProductReferenceId = _productId,
                Participant = participantDto,
                ParticipantIsRequired = false,
                EncounterBilling = encounterBilling
            };

            return dto;
        }

        /// <summary>
        /// map participant into AddParticipantToExistingEncounterRequestDto
        /// </summary>
        /// <param name="participant"></param>
        /// <returns></returns>
        public AddParticipantToExistingEncounterRequestDto GetAddParticipantDto(Prm.BusinessObject.AppointmentTelehealthParticipant participant)
        {
            // The reference id is the record's ParticipantUid, the same id the uninvite mapping
            // sends, so both calls name the same remote participant; the names come from the
            // linked Participant.
            var participantDto = new AddParticipantToExistingEncounterRequestDto()
            {
                EncounterReferenceId = participant.Appointment.AppointmentUid.ToString(),
                ParticipantReferenceId = participant.ParticipantUid.ToString(),
                FirstName = participant.Participant.FirstName,
                LastName = participant.Participant.LastName,
            };

            return participantDto;
        }

        /// <summary>
        /// map participant into UninviteParticipantRequestDto
        /// </summary>
        /// <param name="participant"></param>
        /// <returns></returns>
        public UninviteParticipantRequestDto GetUninviteParticipantRequestDto(Prm.BusinessObject.AppointmentTelehealthParticipant participant)
        {
            // Only the two ids are sent. They match the ones sent by GetAddParticipantDto for the
            // same record.
            var participantDto = new UninviteParticipantRequestDto()
            {
                EncounterReferenceId = participant.Appointment.AppointmentUid.ToString(),
                ParticipantReferenceId = participant.ParticipantUid.ToString()
            };

            return participantDto;
        }

        /// <summary>
        /// Returns the basic information about the client required for the initial Registration call to the telehealth web api.
        /// This information is required for ALL calls to telehealth web api.
        /// </summary>
        /// <param name="objectContext"></param>
        /// <returns></returns>
        public ClientDto GetClientDto(ObjectContext objectContext)
        {
            // Throws before any lookup; every caller in this class catches it and turns it into a
            // failure. The message names GetCustomerNumber rather than this method.
            if (objectContext == null)
            {
                throw new Exception("[Telehealth] GetCustomerNumber called with null object context.");
            }

            // MainPhone is dereferenced without a null check, so the practice settings need a main
            // phone; a missing main address only leaves AddressState null.
            var practiceSettings = PracticeSettings.GetPracticeSettings(objectContext, true);
            var dto = new ClientDto()
            {
                CustomerName = practiceSettings.Name,
                SalesforceClientId = _dralerexTelehealthConfigService.GetSalesforceClientId(objectContext),
                ProductReferenceId = _productId,
                MainPhone = practiceSettings.MainPhone.PhoneNumber,
                AddressState = practiceSettings.MainAddress?.State
            };

            return dto;
        }

        public void WriteAudit(ObjectContext objectContext, string changes, string description, Guid userUid)
        {
            // Null or empty change text is replaced with 'no custom text'. The entry is written
            // with the fixed text 'telehealth', Guid.Empty in the second id position and a null
            // final argument.
            _auditService.WriteAudit(objectContext,
                !string.IsNullOrEmpty(changes) ? changes : "no custom text",
                userUid,
                Guid.Empty,
                "telehealth",
                description,
                null);
        }

        public HttpClient GetHttpClient()
        {
            // Each call gets its own handler and client. The certificate callback accepts the
            // server certificate only when there are no SSL policy errors.
            var handler = new WebRequestHandler();

            handler.ServerCertificateValidationCallback += (sender, certificate, chain, errors) => errors == System.Net.Security.SslPolicyErrors.None;
            return new HttpClient(handler);
        }

        /// <summary>
        /// Posts the given categories with no date range and returns the parsed usage records, or a
        /// failure result carrying the formatted error text.
        /// </summary>
        public CommandResult<UsageResourceRecordsDto> CollectUsage(ObjectContext objectContext, List<string> categories)
        {
            string url = "";
            try
            {
                var client = GetHttpClient();
                var request = new UsageRequestDto
                {
                    StartDate = null, // use default from API
                    EndDate = null, // use default from API
                    Categories = categories
                };
                url = FormatTelehealthUrl(objectContext, _urlusageController, "collect");
                var httpRequest = new HttpRequestMessage(HttpMethod.Post, url);
                AddTelehealthApiKeyToRequest(objectContext, httpRequest);

                var jsonRequest = JsonConvert.SerializeObject(request);
                httpRequest.Content = new StringContent(jsonRequest, Encoding.UTF8, "application/json");

                var httpResult = client.SendAsync(httpRequest).Result;

                if (httpResult.IsSuccessStatusCode)
                {
                    // The success body is deserialized into UsageResourceRecordsDto and returned
                    // directly, converted to the method's result type.
                    var jsonResult = httpResult.Content.ReadAsStringAsync().Result;
                    var result = JsonConvert.DeserializeObject<UsageResourceRecordsDto>(jsonResult);
                    return result;
                }
                else
                {
                    string message = null;
                    message = "[Telehealth] Result code: " + httpResult.StatusCode.ToString();
                    if (httpResult.Content != null)
                    {
                        message = message + Environment.NewLine + httpResult.Content.ReadAsStringAsync().Result;
                    }
                    else
                    {
                        message = message + Environment.NewLine + "Reason: " + httpResult.ReasonPhrase;
                    }

                    throw new Exception(message);
                }
            }
            catch (Exception ex)
            {
                string emsg = FormatErrorMessage("[Telehealth] Failed to collect Usage records", url, ex);
                _logger.Instance().Error(emsg, ex);
                AddToErrorReport(objectContext, emsg, ex, new System.Diagnostics.StackTrace(true));
                return CommandResult.Failure<UsageResourceRecordsDto>(emsg);
            }
        }
    }

    /// <summary>
    /// Body for the Participant add call built by GetAddParticipantDto; EncounterReferenceId is the
    /// appointment uid.
    /// </summary>
    public class AddParticipantToExistingEncounterRequestDto
    {
        public string EncounterReferenceId { get; set; }
        public string ParticipantReferenceId { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
    }

    /// <summary>
    /// Patient block of the encounter invite. DOB and ZipCode come from the patient's person
    /// record, and ParticipantReferenceId is the patient uid.
    /// </summary>
    public class ParticipantDto
    {
        public string ParticipantReferenceId { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public DateTime DOB { get; set; }
        public string ZipCode { get; set; }
        public string SalesforceClientId { get; set; }
        public string ProductReferenceId { get; set; }
    }

    /// <summary>
    /// Billing block of the invite; a null URL and zero amounts are sent when portal payments are
    /// disabled.
    /// </summary>
    public class EncounterBillingDto
    {
        public string BillingRedirectUrl { get; set; }
        public decimal BillingCoPayAmount { get; set; }
        public decimal BillingBalance { get; set; }
    }

    /// <summary>
    /// Top-level body of the Encounter add call, serialized by Json.NET under these property names.
    /// </summary>
    public class EncounterDto
    {
        public string EncounterReferenceId { get; set; }
        public DateTime EncounterStart { get; set; }
        public string SalesforceClientId { get; set; }
        public string ProductReferenceId { get; set; }
        public ParticipantDto Participant { get; set; }
        public bool ParticipantIsRequired { get; set; }
        public EncounterBillingDto EncounterBilling { get; set; }
    }

    public class SMSMessage
    {
        public string RoomId { get; set; }
        public string PhoneNumber { get; set; }
        public string Msg { get; set; }
    }

    /// <summary>
    /// Body of the registration call, also used to carry the client id into the encounter and
    /// participant DTOs. Its fields come from practice settings and configuration.
    /// </summary>
    public class ClientDto
    {
        public string CustomerName { get; set; }
        public string ProductReferenceId { get; set; }
        public string SalesforceClientId { get; set; }
        public string MainPhone { get; set; }
        public string AddressState { get; set; }
    }

    /// <summary>
    /// Body of the SMS send call; the client id is sent both here and in the URL path.
    /// </summary>
    public class SMSMessageDto
    {
        public string ProductReferenceId { get; set; }
        public string SalesforceClientId { get; set; }
        public string ToPhoneNumber { get; set; }
        public string Body { get; set; }
    }

    /// <summary>
    /// Body of the Encounter uninvite call, holding the same two ids as the add-participant body.
    /// </summary>
    public class UninviteParticipantRequestDto
    {
        public string ParticipantReferenceId { get; set; }
        public string EncounterReferenceId { get; set; }
    }
}
