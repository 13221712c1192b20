/*
 * Builds and sends telehealth notifications for appointments and their invited participants, and
 * calls a remote telehealth server to poll activity and to read or update consent and cancellation
 * text. Text comes from templates stored as product parameters. A Get...Template method fetches
 * the raw text, and a Generate...Content method fills it through ReplaceParameters; message
 * variants also insert free text. A Send... method then loads the appointment or participant by
 * uid, pairs the body with a subject, and hands both to the injected transmission service. SMS
 * senders first choose a number with GetPersonToPhoneNumber and return a failure without sending
 * when none qualifies. The HTTP methods share one pattern: build a URL with FormatTelehealthUrl,
 * add the ApiKey header, send synchronously and map the JSON reply; on any exception they log,
 * file an error report and return a failure.
 */
using AppService.Core.Models.PatientConnect;
using AppService.Frameworks.Validation;
using cyviRix.Framework.Context;
using cyviRix.Framework.CustomAttributes;
using cyviRix.Framework.Interfaces;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.Services.Notifications;
using cyviRix.FrameworkBO.Services.Notifications.Interfaces;
using cyviRix.FrameworkBO.Services.Notifications.Models;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using Newtonsoft.Json;
using System;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Security.Cryptography.X509Certificates;
using System.Web;
using System.Text;
using System.Net.Security;
using cyviRix.FrameworkBO.ServerLogging.Interfaces;

namespace cyviRix.FrameworkBO.Util {
    /// <summary>
    /// Instance state is the injected services plus fixed URL segments, template keys and
    /// placeholder tokens. Only the transmission field is reassigned here, through
    /// SetTransmissionService, so every other method depends only on its arguments and those
    /// services.
    /// </summary>
    [JobDependencyInjectionAttribute]
    public class DralerexTelehealthService : IDralerexTelehealthService {

        #region constructor and properties
        /// <summary>
        /// Supplies the telehealth server root URL, the client id and the API key. Each is read per
        /// call with the caller's ObjectContext, so values can differ between contexts.
        /// </summary>
        private readonly IDralerexTelehealthConfigService _dralerexTelehealthConfigService;
        /// <summary>
        /// Used only by WriteAudit, which records changes to custom consent and cancellation text.
        /// </summary>
        private readonly IAuditService _auditService;
        /// <summary>
        /// Every email and SMS send goes through this object, as do the appointment, participant
        /// and registration calls. It is public and can be replaced through SetTransmissionService,
        /// so a replacement affects every later call on this instance.
        /// </summary>
        public IDralerexTelehealthServiceTransmission _dralerexTelehealthServiceTransmission;
        /// <summary>
        /// Receives the formatted error text from the catch blocks of the HTTP methods through
        /// Instance().Error.
        /// </summary>
        private readonly ITelehealthLogger _logger;

        /// <summary>
        /// URL path pieces joined by FormatTelehealthUrl. _urlStart comes straight after the server
        /// URL, and one of the controller names goes after the client id. The methods below use
        /// only the Activity and ClientCustomization controllers.
        /// </summary>
        protected string _urlStart = "api/v1";
        protected string _urlSMSController = "SMS";
        protected string _urlAccountController = "Client";
        protected string _urlEncounterController = "Encounter";
        protected string _urlActivityController = "Activity";
        protected string _urlClientCustomizationController = "ClientCustomization";
        protected string _urlParticipantController = "Participant";
        /// <summary>
        /// Sent as ProductReferenceId in the ClientDto built by GetClientDto.
        /// </summary>
        protected const string _productId = "DRALANO";
        /// <summary>
        /// Product parameter keys. The Get...Template methods pass these to ListProductParameter,
        /// and each key selects one stored template. Changing a value here points that template
        /// lookup at a different stored parameter.
        /// </summary>
        protected const string _initialPatientEmailTemplateProductParam = "TelehealthInitialEmailTemplate";
        protected const string _apptUpdatePatientEmailTemplateProductParam = "TelehealthApptUpdatePatientEmailTemplate";
        protected const string _cancelPatientEmailTemplateProductParam = "TelehealthCancelPatientEmailTemplate";
        protected const string _cancelPatientSMSTemplateProductParam = "TelehealthCancelPatientSMSTemplate";
        protected const string _initialParticipantEmailTemplateProductParam = "TelehealthInitialParticipantEmailTemplate";
        protected const string _updatedParticipantEmailTemplateProductParam = "TelehealthUpdatedParticipantEmailTemplate";
        /// <summary>
        /// Despite the "initial" in its name, this key is the one read by
        /// GetUninvitedParticipantEmailTemplate.
        /// </summary>
        protected const string _initialUninvitedEmailTemplateProductParam = "TelehealthUninvitedParticipantEmailTemplate";
        /// <summary>
        /// The SMS templates use keys separate from the email ones, so the wording of the two
        /// channels is stored and changed independently.
        /// </summary>
        protected const string _initialPatientSMSTemplateProductParam = "TelehealthInitialSMSTemplate";
        protected const string _apptUpdatePatientSMSTemplateProductParam = "TelehealthApptUpdatePatientSMSTemplate";
        protected const string _initialParticipantSMSTemplateProductParam = "TelehealthInitialParticipantSMSTemplate";
        protected const string _updatedParticipantSMSTemplateProductParam = "TelehealthUpdatedParticipantSMSTemplate";
        protected const string _uninvitedParticipantSMSTemplateProductParam = "TelehealthUninvitedParticipantSMSTemplate";
        protected const string _joinRoomPatientEmailTemplateProductParam = "TelehealthJoinRoomEmailTemplate";
        protected const string _joinRoomParticipantEmailTemplateProductParam = "TelehealthJoinRoomParticipantEmailTemplate";
        protected const string _joinRoomPatientSMSTemplateProductParam = "TelehealthJoinRoomSMSTemplate";
        protected const string _joinRoomParticipantSMSTemplateProductParam = "TelehealthJoinRoomParticipantSMSTemplate";
        protected const string _messageEmailTemplateProductParam = "TelehealthMessageEmailTemplate";
        protected const string _messageParticipantEmailTemplateProductParam = "TelehealthMessageParticipantEmailTemplate";
        protected const string _messageSMSTemplateProductParam = "TelehealthMessageSMSTemplate";
        protected const string _messageParticipantSMSTemplateProductParam = "TelehealthMessageParticipantSMSTemplate";
        protected INotificationSendingService _notificationSendingService;
        /// <summary>
        /// Placeholder tokens in triple square brackets that ReplaceParameters swaps for
        /// appointment, practice and person values. TEMPLATE_MESSAGECONTENT is the exception: the
        /// message generators fill it after ReplaceParameters has run.
        /// </summary>
        protected const string TEMPLATE_PATIENTFIRSTNAME = "[[[PatientFirstName]]]";
        protected const string TEMPLATE_PROVIDER = "[[[Provider]]]";
        protected const string TEMPLATE_SERVICESITE = "[[[ServiceSite]]]";
        protected const string TEMPLATE_APPTSTART = "[[[AppointmentStart]]]";
        protected const string TEMPLATE_APPTSTARTLONG = "[[[AppointmentStartLong]]]";
        protected const string TEMPLATE_PRACTICENAME = "[[[PracticeName]]]";
        protected const string TEMPLATE_PRACTICEADDRESS = "[[[PracticeAddress]]]";
        protected const string TEMPLATE_PRACTICEPHONE = "[[[PracticePhone]]]";
        protected const string TEMPLATE_SERVICESITENAME = "[[[ServiceSiteName]]]";
        /// <summary>
        /// The service site address and phone tokens fall back to the practice's main address and
        /// phone when the site lacks them.
        /// </summary>
        protected const string TEMPLATE_SERVICESITEADDRESS = "[[[ServiceSiteAddress]]]";
        protected const string TEMPLATE_SERVICESITEPHONE = "[[[ServiceSitePhone]]]";
        protected const string TEMPLATE_EXTERNALURL = "[[[ExternalUrl]]]";
        /// <summary>
        /// Replaced only when ReplaceParameters receives a participant record, which the two
        /// participant join-room generators pass. In every other template this token stays as
        /// literal text.
        /// </summary>
        protected const string TEMPLATE_EXTERNALPARTICIPANTURL = "[[[ExternalParticipantUrl]]]";
        protected const string TEMPLATE_PATIENTFULL = "[[[PatientFull]]]";
        protected const string TEMPLATE_INVITEDPERSONFIRSTNAME = "[[[InvitedPersonFirst]]]";
        protected const string TEMPLATE_MESSAGECONTENT = "[[[MessageContent]]]";
        /// <summary>
        /// Failure text returned by the SMS senders when no phone qualifies.
        /// SendUpdatedParticipantSMS returns its own wording instead.
        /// </summary>
        private const string MESSAGE_NOT_SMS_ENABLED = "No valid patient phone number located with phone supporting SMS.";

        /// <summary>
        /// Passed as the audit type on every WriteAudit entry. It is static and not readonly, so it
        /// is shared by all instances and assignable from outside.
        /// </summary>
        public static string TelehealthAuditType = "telehealth";

        /// <summary>
        /// Only stores the five dependencies. None is checked here, so a missing one shows up only
        /// when a method that uses it is called.
        /// </summary>
        public DralerexTelehealthService(
            IDralerexTelehealthConfigService dralerexTelehealthConfigService,
            INotificationSendingService notificationSendingService,
            IAuditService auditService,
            IDralerexTelehealthServiceTransmission telehealthServiceTransmission,
            ITelehealthLogger logger
            ) {
            _notificationSendingService = notificationSendingService;
            _dralerexTelehealthConfigService = dralerexTelehealthConfigService;
            _auditService = auditService;
            _dralerexTelehealthServiceTransmission = telehealthServiceTransmission;
            _logger = logger;
        }
        #endregion

        #region Email/SMS Content/Subject Generation

        /// <summary>
        /// Fills the stored initial patient SMS template. No invited person is passed, so
        /// InvitedPersonFirst resolves to the patient's first name.
        /// </summary>
        public string GenerateInitialPatientSMSContent(ObjectContext oc, Appointment appt) {
            string template = GetInitialPatientSMSTemplate(oc);

            template = ReplaceParameters(oc, template, appt);
            return template;
        }

        /// <summary>
        /// Same flow as the initial SMS, but uses the appointment-update template key.
        /// </summary>
        public string GenerateApptUpdatePatientSMSContent(ObjectContext oc, Appointment appt) {
            string template = GetApptUpdatePatientSMSTemplate(oc);

            template = ReplaceParameters(oc, template, appt);
            return template;
        }

        /// <summary>
        /// Same flow, but uses the cancellation template key; the appointment's stored details
        /// still feed every token.
        /// </summary>
        public string GenerateCancelPatientSMSContent(ObjectContext oc, Appointment appt) {
            string template = GetCancelPatientSMSTemplate(oc);

            template = ReplaceParameters(oc, template, appt);
            return template;
        }

        /// <summary>
        /// The message text is inserted after ReplaceParameters has run, so tokens typed inside
        /// messageContent are not replaced. For example, a message containing
        /// "[[[PatientFirstName]]]" is sent with that text as written.
        /// </summary>
        public string GenerateMessageSMSContent(ObjectContext oc, Appointment appt, string messageContent) {
            string template = GetMessageSMSTemplate(oc);

            template = ReplaceParameters(oc, template, appt);
            template = template.Replace(TEMPLATE_MESSAGECONTENT, messageContent);
            return template;
        }

        /// <summary>
        /// Although meant for a participant, this takes only the appointment. InvitedPersonFirst
        /// therefore becomes the patient's first name, and ExternalParticipantUrl is left
        /// unreplaced.
        /// </summary>
        public string GenerateMessageParticipantSMSContent(ObjectContext oc, Appointment appt, string messageContent) {
            string template = GetMessageParticipantSMSTemplate(oc);

            template = ReplaceParameters(oc, template, appt);
            template = template.Replace(TEMPLATE_MESSAGECONTENT, messageContent);
            return template;
        }

        /// <summary>
        /// Passes the participant's person as invitedPerson, so InvitedPersonFirst names the
        /// participant. The participant record itself is not passed, so ExternalParticipantUrl is
        /// not filled here.
        /// </summary>
        public string GenerateInitialParticipantSMSContent(ObjectContext oc, AppointmentTelehealthParticipant participant) {
            string template = GetInitialParticipantSMSTemplate(oc);

            template = ReplaceParameters(oc, template, participant.Appointment, participant.Participant);
            return template;
        }

        /// <summary>
        /// Same as the initial participant SMS with the updated-participant template; patient
        /// tokens still describe the appointment's patient.
        /// </summary>
        public string GenerateUpdatedParticipantSMSContent(ObjectContext oc, AppointmentTelehealthParticipant participant) {
            string template = GetUpdatedParticipantSMSTemplate(oc);

            template = ReplaceParameters(oc, template, participant.Appointment, participant.Participant);
            return template;
        }

        /// <summary>
        /// Same participant handling with the uninvited template, so the text can name both the
        /// participant and the patient.
        /// </summary>
        public string GenerateUninvitedParticipantSMSContent(ObjectContext oc, AppointmentTelehealthParticipant participant) {
            string template = GetUninvitedParticipantSMSTemplate(oc);

            template = ReplaceParameters(oc, template, participant.Appointment, participant.Participant);
            return template;
        }

        /// <summary>
        /// Email and SMS bodies share ReplaceParameters. Both therefore get &lt;br/&gt; line breaks
        /// in addresses and an HTML-encoded join link.
        /// </summary>
        public string GenerateInitialPatientEmailContent(ObjectContext oc, Appointment appt) {
            string template = GetInitialPatientEmailTemplate(oc);

            template = ReplaceParameters(oc, template, appt);

            return template;
        }

        /// <summary>
        /// Appointment-update email body; token handling is identical to the initial email.
        /// </summary>
        public string GenerateApptUpdatePatientEmailContent(ObjectContext oc, Appointment appt) {
            string template = GetApptUpdatePatientEmailTemplate(oc);

            template = ReplaceParameters(oc, template, appt);

            return template;
        }

        /// <summary>
        /// Cancellation email body; the same appointment fields are available to the template as
        /// for the other patient emails.
        /// </summary>
        public string GenerateCancelPatientEmailContent(ObjectContext oc, Appointment appt) {
            string template = GetCancelPatientEmailTemplate(oc);

            template = ReplaceParameters(oc, template, appt);

            return template;
        }

        /// <summary>
        /// Participant email body addressed to the participant's first name through invitedPerson,
        /// without the participant join link.
        /// </summary>
        public string GenerateInitialParticipantEmailContent(ObjectContext oc, AppointmentTelehealthParticipant participant) {
            string template = GetInitialParticipantEmailTemplate(oc);

            template = ReplaceParameters(oc, template, participant.Appointment, participant.Participant);

            return template;
        }

        /// <summary>
        /// Updated-participant email body; same token rules as the initial participant email.
        /// </summary>
        public string GenerateUpdatedParticipantEmailContent(ObjectContext oc, AppointmentTelehealthParticipant participant) {
            string template = GetUpdatedParticipantEmailTemplate(oc);

            template = ReplaceParameters(oc, template, participant.Appointment, participant.Participant);

            return template;
        }

        /// <summary>
        /// As with the SMS variant, the free text goes in last and is not scanned for tokens.
        /// </summary>
        public string GenerateMessageEmailContent(ObjectContext oc, Appointment appt, string messageContent) {
            string template = GetMessageEmailTemplate(oc);

            template = ReplaceParameters(oc, template, appt);
            template = template.Replace(TEMPLATE_MESSAGECONTENT, messageContent);
            return template;
        }

        /// <summary>
        /// Uses the patient as invited person, because only the appointment is passed.
        /// </summary>
        public string GenerateMessageParticipantEmailContent(ObjectContext oc, Appointment appt, string messageContent) {
            string template = GetMessageParticipantEmailTemplate(oc);

            template = ReplaceParameters(oc, template, appt);
            template = template.Replace(TEMPLATE_MESSAGECONTENT, messageContent);
            return template;
        }

        /// <summary>
        /// Uninvited-participant email body; the participant's first name fills InvitedPersonFirst.
        /// </summary>
        public string GenerateUninvitedParticipantEmailContent(ObjectContext oc, AppointmentTelehealthParticipant participant) {
            string template = GetUninvitedParticipantEmailTemplate(oc);

            template = ReplaceParameters(oc, template, participant.Appointment, participant.Participant);

            return template;
        }

        /// <summary>
        /// Applies string.Replace for each token in turn. Every occurrence of a known token is
        /// replaced, and unknown tokens pass through untouched. invitedPerson defaults to the
        /// patient's person. appt, the patient's person, the practice settings and the practice's
        /// main address and phone are used without checks, so all must be present.
        /// </summary>
        public string ReplaceParameters(ObjectContext oc, string template, Appointment appt, Person invitedPerson = null, AppointmentTelehealthParticipant participant = null) {
            if (invitedPerson == null) {
                invitedPerson = appt.Patient.Person;
            }

            // Practice settings supply the practice name, address and phone, and serve as the
            // fallback for the service site address and phone.
            PracticeSettings practice = PracticeSettings.GetPracticeSettings(oc);

            string retMessage = template;

            // The short form follows the pattern "M/d/yyyy at h:mm tt", and the long form adds the
            // weekday name in front. Month, day and AM/PM text follow the current culture.
            string apptDate = appt.StartDateTime.ToString("M/d/yyyy") + " at " + appt.StartDateTime.ToString("h:mm tt");
            string apptDateLong = appt.StartDateTime.ToString("dddd, M/d/yyyy") + " at " + appt.StartDateTime.ToString("h:mm tt");

            // The join link is the server root URL joined directly to the appointment's stored
            // external path, with no separator added. The result is HTML-encoded, so a character
            // such as & becomes &amp; in both email and SMS bodies.
            string rootServerUrl = _dralerexTelehealthConfigService.GetTelehealthServerUrl(oc);
            string externalUrl = HttpUtility.HtmlEncode(rootServerUrl + appt.TelehealthExternalUrl);

            retMessage = retMessage.Replace(TEMPLATE_PATIENTFIRSTNAME, appt.Patient.Person.FirstName);
            retMessage = retMessage.Replace(TEMPLATE_PRACTICENAME, practice.Name);
            // Line breaks ("\r\n") in multi-line addresses become <br/> for HTML display.
            retMessage = retMessage.Replace(TEMPLATE_PRACTICEADDRESS, practice.MainAddress.FullAddress.Replace("\r\n", "<br/>"));
            retMessage = retMessage.Replace(TEMPLATE_PRACTICEPHONE, practice.MainPhone.PhoneNumber);
            retMessage = retMessage.Replace(TEMPLATE_APPTSTART, apptDate);
            retMessage = retMessage.Replace(TEMPLATE_APPTSTARTLONG, apptDateLong);
            retMessage = retMessage.Replace(TEMPLATE_EXTERNALURL, externalUrl);
            retMessage = retMessage.Replace(TEMPLATE_INVITEDPERSONFIRSTNAME, invitedPerson.FirstName);
            retMessage = retMessage.Replace(TEMPLATE_PATIENTFULL, appt.Patient.Person.FullDisplayName);

            //Service Site
            if (appt.ServiceSite != null) {
                retMessage = retMessage.Replace(TEMPLATE_SERVICESITENAME, appt.ServiceSite.Name);
            }
            // Uses the site's address only when the site, its Address object and non-empty
            // FullAddress text all exist. A site with a blank address gets the practice's address.
            if ((appt.ServiceSite != null) && (appt.ServiceSite.Address != null) && !String.IsNullOrEmpty(appt.ServiceSite.Address.FullAddress)) {
                retMessage = retMessage.Replace(TEMPLATE_SERVICESITEADDRESS, appt.ServiceSite.Address.FullAddress.Replace("\r\n", "<br/>"));
            } else {
                retMessage = retMessage.Replace(TEMPLATE_SERVICESITEADDRESS, practice.MainAddress.FullAddress.Replace("\r\n", "<br/>"));
            }
            // Same three-step check for the site phone; any gap falls back to the practice's main
            // phone number.
            if ((appt.ServiceSite != null) && (appt.ServiceSite.Phone1 != null) && !String.IsNullOrEmpty(appt.ServiceSite.Phone1.PhoneNumber)) {
                retMessage = retMessage.Replace(TEMPLATE_SERVICESITEPHONE, appt.ServiceSite.Phone1.PhoneNumber);
            } else {
                retMessage = retMessage.Replace(TEMPLATE_SERVICESITEPHONE, practice.MainPhone.PhoneNumber);
            }

            // replace participant parameters
            if (participant != null) {
                // Uses the participant record's JoinRoomURL in place of the appointment's external
                // path, encoded the same way as the patient link.
                string participantUrl = HttpUtility.HtmlEncode(rootServerUrl + participant.JoinRoomURL);
                retMessage = retMessage.Replace(TEMPLATE_EXTERNALPARTICIPANTURL, participantUrl);
            }

            //provider name
            if ((appt.Provider != null) && !String.IsNullOrEmpty(appt.Provider.Person.FullDisplayName)) {
                retMessage = retMessage.Replace(TEMPLATE_PROVIDER, appt.Provider.Person.FullDisplayName);
            } else {
                retMessage = retMessage.Replace(" with [[[Provider]]]", "");
                retMessage = retMessage.Replace(TEMPLATE_PROVIDER, "");
            }

            return retMessage;
        }

        // JoinRoom templates

        public string GeneratePatientJoinRoomEmailContent(ObjectContext oc, Appointment appt) {
            // Patient join-room email body, with the patient's own join link in ExternalUrl.
            string template = GetJoinRoomPatientEmailTemplate(oc);
            template = ReplaceParameters(oc, template, appt);

            return template;
        }

        public string GenerateParticipantJoinRoomEmailContent(ObjectContext oc, AppointmentTelehealthParticipant participant) {
            string template = GetJoinRoomParticipantEmailTemplate(oc);
            // This and the participant join-room SMS are the only generators that pass the
            // participant record, which fills ExternalParticipantUrl with that participant's join
            // link.
            template = ReplaceParameters(oc, template, participant.Appointment, participant.Participant, participant);

            return template;
        }

        public string GenerateJoinRoomPatientSMSContent(ObjectContext oc, Appointment appt) {
            // Patient join-room SMS body, filled with the same tokens as the patient email.
            string template = GetJoinRoomPatientSMSTemplate(oc);

            template = ReplaceParameters(oc, template, appt);
            return template;
        }

        public string GenerateJoinRoomParticipantSMSContent(ObjectContext oc, AppointmentTelehealthParticipant participant) {
            string template = GetJoinRoomParticipantSMSTemplate(oc);

            // Participant join-room SMS body, including the participant's own join link.
            template = ReplaceParameters(oc, template, participant.Appointment, participant.Participant, participant);
            return template;
        }

        /// <summary>
        /// Uses the provider's display name when there is a provider with non-empty text, otherwise
        /// the practice name. With no provider and a practice named "Main Clinic", the subject is
        /// "Your appointment with Main Clinic". Practice settings are loaded only on that fallback
        /// path.
        /// </summary>
        public string GenerateInitialPatientEmailSubject(ObjectContext oc, Appointment appt) {
            string subject = "Your appointment with ";
            if ((appt.Provider != null) && !String.IsNullOrEmpty(appt.Provider.Person.FullDisplayName)) {
                subject += appt.Provider.Person.FullDisplayName;
            } else {
                PracticeSettings practice = PracticeSettings.GetPracticeSettings(oc);
                subject += practice.Name;
            }

            return subject;
        }

        /// <summary>
        /// Same provider-or-practice rule as the initial subject, with an "UPDATED" prefix.
        /// </summary>
        public string GenerateApptUpdatePatientEmailSubject(ObjectContext oc, Appointment appt) {
            string subject = "UPDATED appointment with ";
            if ((appt.Provider != null) && !String.IsNullOrEmpty(appt.Provider.Person.FullDisplayName)) {
                subject += appt.Provider.Person.FullDisplayName;
            } else {
                PracticeSettings practice = PracticeSettings.GetPracticeSettings(oc);
                subject += practice.Name;
            }

            return subject;
        }

        /// <summary>
        /// Same rule again, with a "CANCELED" prefix.
        /// </summary>
        public string GenerateCancelPatientEmailSubject(ObjectContext oc, Appointment appt) {
            string subject = "CANCELED appointment with ";
            if ((appt.Provider != null) && !String.IsNullOrEmpty(appt.Provider.Person.FullDisplayName)) {
                subject += appt.Provider.Person.FullDisplayName;
            } else {
                PracticeSettings practice = PracticeSettings.GetPracticeSettings(oc);
                subject += practice.Name;
            }

            return subject;
        }

        public string GenerateInitialParticipantEmailSubject(AppointmentTelehealthParticipant participant) {
            // Participant subjects name the patient by full display name. They need no
            // ObjectContext because they do not consult practice settings.
            string subject = "Invitation to video appointment for " + participant.Appointment.Patient.Person.FullDisplayName;

            return subject;
        }

        public string GenerateUpdatedParticipantEmailSubject(AppointmentTelehealthParticipant participant) {
            // Updated-invitation subject; it also names only the patient.
            string subject = "UPDATED invitation to video appointment for " + participant.Appointment.Patient.Person.FullDisplayName;

            return subject;
        }

        public string GenerateUninvitedParticipantEmailSubject(AppointmentTelehealthParticipant participant) {
            // Subject for a participant who was removed from the appointment.
            string subject = "No longer expected at video appointment for " + participant.Appointment.Patient.Person.FullDisplayName;

            return subject;
        }

        // JoinRoom subject

        public string GeneratePatientJoinRoomEmailSubject(ObjectContext oc, Appointment appt) {
            // Join-room subject uses the same provider-or-practice rule as the other patient
            // subjects.
            string subject = "Join your video appointment with ";
            if ((appt.Provider != null) && !String.IsNullOrEmpty(appt.Provider.Person.FullDisplayName)) {
                subject += appt.Provider.Person.FullDisplayName;
            } else {
                PracticeSettings practice = PracticeSettings.GetPracticeSettings(oc);
                subject += practice.Name;
            }

            return subject;
        }

        public string GenerateParticipantJoinRoomEmailSubject(AppointmentTelehealthParticipant participant) {
            // Participant join-room subject names the patient, not the provider.
            string subject = "Join your video appointment for " + participant.Appointment.Patient.Person.FullDisplayName;

            return subject;
        }
        #endregion

        #region Templates

        public string GetInitialPatientEmailTemplate(ObjectContext oc) {
            // Each getter returns whatever ListProductParameter.GetParameterValue<string> yields
            // for its key. The Generate methods pass that value straight into ReplaceParameters,
            // so if it is null the first Replace call there throws.
            return (ListProductParameter.GetParameterValue<string>(oc, _initialPatientEmailTemplateProductParam));
        }

        public string GetApptUpdatePatientEmailTemplate(ObjectContext oc) {
            return (ListProductParameter.GetParameterValue<string>(oc, _apptUpdatePatientEmailTemplateProductParam));
        }

        public string GetCancelPatientEmailTemplate(ObjectContext oc) {
            return (ListProductParameter.GetParameterValue<string>(oc, _cancelPatientEmailTemplateProductParam));
        }

        public string GetMessageEmailTemplate(ObjectContext oc) {
            return (ListProductParameter.GetParameterValue<string>(oc, _messageEmailTemplateProductParam));
        }

        public string GetMessageParticipantEmailTemplate(ObjectContext oc) {
            return (ListProductParameter.GetParameterValue<string>(oc, _messageParticipantEmailTemplateProductParam));
        }

        public string GetInitialParticipantEmailTemplate(ObjectContext oc) {
            return (ListProductParameter.GetParameterValue<string>(oc, _initialParticipantEmailTemplateProductParam));
        }

        public string GetUpdatedParticipantEmailTemplate(ObjectContext oc) {
            return (ListProductParameter.GetParameterValue<string>(oc, _updatedParticipantEmailTemplateProductParam));
        }

        public string GetUninvitedParticipantEmailTemplate(ObjectContext oc) {
            // Reads the key held in _initialUninvitedEmailTemplateProductParam.
            return (ListProductParameter.GetParameterValue<string>(oc, _initialUninvitedEmailTemplateProductParam));
        }

        public string GetInitialPatientSMSTemplate(ObjectContext oc) {
            // The SMS getters read keys separate from the email getters, so one event can have
            // different email and SMS wording.
            return (ListProductParameter.GetParameterValue<string>(oc, _initialPatientSMSTemplateProductParam));
        }

        public string GetApptUpdatePatientSMSTemplate(ObjectContext oc) {
            return (ListProductParameter.GetParameterValue<string>(oc, _apptUpdatePatientSMSTemplateProductParam));
        }

        public string GetCancelPatientSMSTemplate(ObjectContext oc) {
            return (ListProductParameter.GetParameterValue<string>(oc, _cancelPatientSMSTemplateProductParam));
        }

        public string GetMessageSMSTemplate(ObjectContext oc) {
            return (ListProductParameter.GetParameterValue<string>(oc, _messageSMSTemplateProductParam));
        }

        public string GetMessageParticipantSMSTemplate(ObjectContext oc) {
            return (ListProductParameter.GetParameterValue<string>(oc, _messageParticipantSMSTemplateProductParam));
        }

        public string GetInitialParticipantSMSTemplate(ObjectContext oc) {
            return (ListProductParameter.GetParameterValue<string>(oc, _initialParticipantSMSTemplateProductParam));
        }

        public string GetUpdatedParticipantSMSTemplate(ObjectContext oc) {
            return (ListProductParameter.GetParameterValue<string>(oc, _updatedParticipantSMSTemplateProductParam));
        }

        public string GetUninvitedParticipantSMSTemplate(ObjectContext oc) {
            return (ListProductParameter.GetParameterValue<string>(oc, _uninvitedParticipantSMSTemplateProductParam));
        }

        // join room template
        public string GetJoinRoomPatientEmailTemplate(ObjectContext oc) {
            // The join-room templates have four keys: patient and participant, each with an email
            // and an SMS form.
            return (ListProductParameter.GetParameterValue<string>(oc, _joinRoomPatientEmailTemplateProductParam));
        }

        public string GetJoinRoomParticipantEmailTemplate(ObjectContext oc) {
            return (ListProductParameter.GetParameterValue<string>(oc, _joinRoomParticipantEmailTemplateProductParam));
        }

        public string GetJoinRoomPatientSMSTemplate(ObjectContext oc) {
            return (ListProductParameter.GetParameterValue<string>(oc, _joinRoomPatientSMSTemplateProductParam));
        }

        public string GetJoinRoomParticipantSMSTemplate(ObjectContext oc) {
            return (ListProductParameter.GetParameterValue<string>(oc, _joinRoomParticipantSMSTemplateProductParam));
        }
        #endregion

        #region Email Sending
        public CommandResult<NotificationStatus> SendInitialPatientEmail(ObjectContext objectContext, Guid apptUid) {
            // Loads the appointment by uid and passes only PatientUid to the transmission service,
            // which turns that uid into a destination. The body and subject are built before
            // sending.
            Appointment appt = objectContext.GetObjectFromTable<Appointment>(apptUid);

            string emailContent = GenerateInitialPatientEmailContent(objectContext, appt);
            string emailSubject = GenerateInitialPatientEmailSubject(objectContext, appt);

            return _dralerexTelehealthServiceTransmission.SendEmail(appt.PatientUid, emailSubject, emailContent);
        }

        public CommandResult<NotificationStatus> SendApptUpdatePatientEmail(ObjectContext objectContext, Guid apptUid) {
            // Update email: body from the update template and subject from the "UPDATED"
            // generator, sent to the appointment's patient.
            Appointment appt = objectContext.GetObjectFromTable<Appointment>(apptUid);

            string emailContent = GenerateApptUpdatePatientEmailContent(objectContext, appt);
            string emailSubject = GenerateApptUpdatePatientEmailSubject(objectContext, appt);

            return _dralerexTelehealthServiceTransmission.SendEmail(appt.PatientUid, emailSubject, emailContent);
        }

        public CommandResult<NotificationStatus> SendCancelPatientEmail(ObjectContext objectContext, Guid apptUid) {
            // Cancellation email, built and sent the same way with the cancellation template and
            // subject.
            Appointment appt = objectContext.GetObjectFromTable<Appointment>(apptUid);

            string emailContent = GenerateCancelPatientEmailContent(objectContext, appt);
            string emailSubject = GenerateCancelPatientEmailSubject(objectContext, appt);

            return _dralerexTelehealthServiceTransmission.SendEmail(appt.PatientUid, emailSubject, emailContent);
        }

        public CommandResult<NotificationStatus> SendPatientMessageEmail(ObjectContext objectContext, Guid apptUid, string messageContent) {
            Appointment appt = objectContext.GetObjectFromTable<Appointment>(apptUid);

            string emailContent = GenerateMessageEmailContent(objectContext, appt, messageContent);
            // The patient message email reuses the "Your appointment with ..." subject built for
            // the initial email.
            string emailSubject = GenerateInitialPatientEmailSubject(objectContext, appt);

            return _dralerexTelehealthServiceTransmission.SendEmail(appt.PatientUid, emailSubject, emailContent);
        }

        public CommandResult<NotificationStatus> SendParticipantMessageEmail(ObjectContext objectContext, Guid appointmentTelehealthParticipantUid, string messageContent) {
            // Loads the participant link record, builds the body from its appointment and the
            // patient's initial subject, and sends to participant.ParticipantUid.
            AppointmentTelehealthParticipant participant = objectContext.GetObjectFromTable<AppointmentTelehealthParticipant>(appointmentTelehealthParticipantUid);

            string emailContent = GenerateMessageParticipantEmailContent(objectContext, participant.Appointment, messageContent);
            string emailSubject = GenerateInitialPatientEmailSubject(objectContext, participant.Appointment);

            return _dralerexTelehealthServiceTransmission.SendEmail(participant.ParticipantUid, emailSubject, emailContent);
        }

        public CommandResult<NotificationStatus> SendInitialParticipantEmail(ObjectContext objectContext, Guid participantUid) {
            // The participant uid argument identifies the AppointmentTelehealthParticipant record,
            // while SendEmail receives that record's ParticipantUid.
            AppointmentTelehealthParticipant participant = objectContext.GetObjectFromTable<AppointmentTelehealthParticipant>(participantUid);

            string emailContent = GenerateInitialParticipantEmailContent(objectContext, participant);
            string emailSubject = GenerateInitialParticipantEmailSubject(participant);

            return _dralerexTelehealthServiceTransmission.SendEmail(participant.ParticipantUid, emailSubject, emailContent);
        }

        public CommandResult<NotificationStatus> SendUpdatedParticipantEmail(ObjectContext objectContext, Guid participantUid) {
            // Updated invitation email to the participant, using the updated body and subject
            // generators.
            AppointmentTelehealthParticipant participant = objectContext.GetObjectFromTable<AppointmentTelehealthParticipant>(participantUid);

            string emailContent = GenerateUpdatedParticipantEmailContent(objectContext, participant);
            string emailSubject = GenerateUpdatedParticipantEmailSubject(participant);

            return _dralerexTelehealthServiceTransmission.SendEmail(participant.ParticipantUid, emailSubject, emailContent);
        }

        public CommandResult<NotificationStatus> SendUninvitedParticipantEmail(ObjectContext objectContext, Guid participantUid) {
            // Uninvited notice email to the participant.
            AppointmentTelehealthParticipant participant = objectContext.GetObjectFromTable<AppointmentTelehealthParticipant>(participantUid);

            string emailContent = GenerateUninvitedParticipantEmailContent(objectContext, participant);
            string emailSubject = GenerateUninvitedParticipantEmailSubject(participant);

            return _dralerexTelehealthServiceTransmission.SendEmail(participant.ParticipantUid, emailSubject, emailContent);
        }

        #endregion

        #region SMS Messaging

        public CommandResult SendInitialPatientSMS(ObjectContext objectContext, Guid apptUid) {
            Appointment appt = objectContext.GetObjectFromTable<Appointment>(apptUid);
            // The content is generated before the number is chosen. The template lookup therefore
            // runs even when the method then returns a failure because no number qualified.
            string messageContent = GenerateInitialPatientSMSContent(objectContext, appt);

            // Only the patient's Phone1–Phone4 are considered, and the first that qualifies is
            // used.
            string phoneNumber = GetPersonToPhoneNumber(appt.Patient.Person);
            if (String.IsNullOrEmpty(phoneNumber)) {
                return CommandResult.Failure(MESSAGE_NOT_SMS_ENABLED);
            }
            return (SendSMS(objectContext, phoneNumber, messageContent));
        }

        public CommandResult SendApptUpdatePatientSMS(ObjectContext objectContext, Guid apptUid) {
            // Same flow as the initial SMS, with the update template.
            Appointment appt = objectContext.GetObjectFromTable<Appointment>(apptUid);
            string messageContent = GenerateApptUpdatePatientSMSContent(objectContext, appt);

            string phoneNumber = GetPersonToPhoneNumber(appt.Patient.Person);
            if (String.IsNullOrEmpty(phoneNumber)) {
                return CommandResult.Failure(MESSAGE_NOT_SMS_ENABLED);
            }
            return (SendSMS(objectContext, phoneNumber, messageContent));
        }

        public CommandResult SendCancelPatientSMS(ObjectContext objectContext, Guid apptUid) {
            // Same flow, with the cancellation template.
            Appointment appt = objectContext.GetObjectFromTable<Appointment>(apptUid);
            string messageContent = GenerateCancelPatientSMSContent(objectContext, appt);

            string phoneNumber = GetPersonToPhoneNumber(appt.Patient.Person);
            if (String.IsNullOrEmpty(phoneNumber)) {
                return CommandResult.Failure(MESSAGE_NOT_SMS_ENABLED);
            }
            return (SendSMS(objectContext, phoneNumber, messageContent));
        }

        public CommandResult SendPatientMessageSMS(ObjectContext objectContext, Guid apptUid, string messageContent) {
            // Patient message SMS; the free text is appended after tokens are replaced.
            Appointment appt = objectContext.GetObjectFromTable<Appointment>(apptUid);
            string content = GenerateMessageSMSContent(objectContext, appt, messageContent);

            string phoneNumber = GetPersonToPhoneNumber(appt.Patient.Person);
            if (String.IsNullOrEmpty(phoneNumber)) {
                return CommandResult.Failure(MESSAGE_NOT_SMS_ENABLED);
            }
            return (SendSMS(objectContext, phoneNumber, content));
        }

        public CommandResult SendParticipantMessageSMS(ObjectContext objectContext, Guid appointmentTelehealthParticipantUid, string messageContent) {
            AppointmentTelehealthParticipant participant = objectContext.GetObjectFromTable<AppointmentTelehealthParticipant>(appointmentTelehealthParticipantUid);
            string content = GenerateMessageParticipantSMSContent(objectContext, participant.Appointment, messageContent);

            // The participant's own phones are used here, even though the body was built from the
            // appointment alone.
            string phoneNumber = GetPersonToPhoneNumber(participant.Participant);
            if (String.IsNullOrEmpty(phoneNumber)) {
                return CommandResult.Failure(MESSAGE_NOT_SMS_ENABLED);
            }
            return (SendSMS(objectContext, phoneNumber, content));
        }

        public CommandResult SendInitialParticipantSMS(ObjectContext objectContext, Guid participantUid) {
            // Initial invitation SMS to the participant's first qualifying phone.
            AppointmentTelehealthParticipant participant = objectContext.GetObjectFromTable<AppointmentTelehealthParticipant>(participantUid);
            string messageContent = GenerateInitialParticipantSMSContent(objectContext, participant);

            string phoneNumber = GetPersonToPhoneNumber(participant.Participant);
            if (String.IsNullOrEmpty(phoneNumber)) {
                return CommandResult.Failure(MESSAGE_NOT_SMS_ENABLED);
            }
            return (SendSMS(objectContext, phoneNumber, messageContent));
        }

        public CommandResult SendUpdatedParticipantSMS(ObjectContext objectContext, Guid participantUid) {
            AppointmentTelehealthParticipant participant = objectContext.GetObjectFromTable<AppointmentTelehealthParticipant>(participantUid);
            string messageContent = GenerateUpdatedParticipantSMSContent(objectContext, participant);

            string phoneNumber = GetPersonToPhoneNumber(participant.Participant);
            if (String.IsNullOrEmpty(phoneNumber)) {
                // The number is chosen by the same GetPersonToPhoneNumber rules as the other
                // senders; only the failure wording differs.
                return CommandResult.Failure("No valid participant phone number located with phone type of Text Cell.");
            }
            return (SendSMS(objectContext, phoneNumber, messageContent));
        }

        public CommandResult SendUninvitedParticipantSMS(ObjectContext objectContext, Guid participantUid) {
            // Uninvited notice SMS to the participant.
            AppointmentTelehealthParticipant participant = objectContext.GetObjectFromTable<AppointmentTelehealthParticipant>(participantUid);
            string messageContent = GenerateUninvitedParticipantSMSContent(objectContext, participant);

            string phoneNumber = GetPersonToPhoneNumber(participant.Participant);
            if (String.IsNullOrEmpty(phoneNumber)) {
                return CommandResult.Failure(MESSAGE_NOT_SMS_ENABLED);
            }
            return (SendSMS(objectContext, phoneNumber, messageContent));
        }
       
        /// <summary>
        /// Tries Phone1, Phone2, Phone3 and Phone4 in that order and stops at the first that
        /// formats to a non-empty number. If Phone1 is not SMS-enabled and Phone2 holds
        /// "555-123-4567" and is complete and SMS-enabled, the result is "+15551234567". If none
        /// qualifies, the result is null.
        /// </summary>
        public string GetPersonToPhoneNumber(Person person) {
            string phoneNumber = null;

            phoneNumber = FormatTwilioPhoneNumber(person.Phone1);
            if (String.IsNullOrEmpty(phoneNumber)) {
                phoneNumber = FormatTwilioPhoneNumber(person.Phone2);
            }
            if (String.IsNullOrEmpty(phoneNumber)) {
                phoneNumber = FormatTwilioPhoneNumber(person.Phone3);
            }
            if (String.IsNullOrEmpty(phoneNumber)) {
                phoneNumber = FormatTwilioPhoneNumber(person.Phone4);
            }

            return phoneNumber;
        }

        /// <summary>
        /// Returns null for a missing phone, one that is not SMS-enabled, or one that is not
        /// complete, checked in that order. Only a phone that passes all three is reformatted from
        /// its PhoneNumber text.
        /// </summary>
        public string FormatTwilioPhoneNumber(Phone phoneNumber) {
            if (phoneNumber == null) {
                return null;
            } else if (!phoneNumber.IsSmsEnabled()) {
                return null;
            } else if (!phoneNumber.IsComplete) {
                return null;
            } else {
                return FormatTwilioPhoneNumber(phoneNumber.PhoneNumber);
            }
        }

        /// <summary>
        /// Keeps only the digits and accepts exactly ten of them. "(555) 123-4567" gives the digits
        /// "5551234567", then "15551234567", then "+15551234567". Any other digit count, or a null
        /// or empty input, gives null.
        /// </summary>
        public string FormatTwilioPhoneNumber(string phoneNumber) {
            string fixedPhoneNumber = null;
            if (!String.IsNullOrEmpty(phoneNumber)) {
                string digitsNumber = new string(phoneNumber.Where(char.IsDigit).ToArray());
                // An eleven-digit input such as "1 555 123 4567" is rejected here, not passed
                // through, because the length must be exactly ten.
                if (!String.IsNullOrEmpty(digitsNumber) && (digitsNumber.Length == 10)) {
                    // A ten-digit number that already begins with 1 gets no prefix, so
                    // "1234567890" becomes "+1234567890".
                    if (!digitsNumber.StartsWith("1")) {
                        digitsNumber = "1" + digitsNumber;
                    }
                    fixedPhoneNumber = "+" + digitsNumber;
                }
            }

            return fixedPhoneNumber;
        }

        // join room sending

        public CommandResult<NotificationStatus> SendJoinRoomPatientEmail(ObjectContext objectContext, Guid apptUid) {
            // Loads the appointment and emails the patient a join-room message with the patient's
            // join link.
            Appointment appt = objectContext.GetObjectFromTable<Appointment>(apptUid);

            string emailContent = GeneratePatientJoinRoomEmailContent(objectContext, appt);
            string emailSubject = GeneratePatientJoinRoomEmailSubject(objectContext, appt);

            return _dralerexTelehealthServiceTransmission.SendEmail(appt.PatientUid, emailSubject, emailContent);
        }

        public CommandResult<NotificationStatus> SendJoinRoomParticipantEmail(ObjectContext objectContext, Guid participantUid) {
            // The participant join-room body carries the participant's own link, because this path
            // passes the participant record to ReplaceParameters.
            AppointmentTelehealthParticipant participant = objectContext.GetObjectFromTable<AppointmentTelehealthParticipant>(participantUid);
            string emailContent = GenerateParticipantJoinRoomEmailContent(objectContext, participant);
            string emailSubject = GenerateParticipantJoinRoomEmailSubject(participant);

            return _dralerexTelehealthServiceTransmission.SendEmail(participant.ParticipantUid, emailSubject, emailContent);
        }

        public CommandResult SendJoinRoomPatientSMS(ObjectContext objectContext, Guid apptUid) {
            // Patient join-room SMS; fails without sending when the patient has no qualifying
            // phone.
            Appointment appt = objectContext.GetObjectFromTable<Appointment>(apptUid);
            string content = GenerateJoinRoomPatientSMSContent(objectContext, appt);

            string phoneNumber = GetPersonToPhoneNumber(appt.Patient.Person);
            if (String.IsNullOrEmpty(phoneNumber)) {
                return CommandResult.Failure(MESSAGE_NOT_SMS_ENABLED);
            }
            return (SendSMS(objectContext, phoneNumber, content));
        }

        public CommandResult SendJoinRoomParticipantSMS(ObjectContext objectContext, Guid participantUid) {
            // Participant join-room SMS to the participant's first qualifying phone.
            AppointmentTelehealthParticipant participant = objectContext.GetObjectFromTable<AppointmentTelehealthParticipant>(participantUid);
            string content = GenerateJoinRoomParticipantSMSContent(objectContext, participant);

            string phoneNumber = GetPersonToPhoneNumber(participant.Participant);
            if (String.IsNullOrEmpty(phoneNumber)) {
                return CommandResult.Failure(MESSAGE_NOT_SMS_ENABLED);
            }
            return (SendSMS(objectContext, phoneNumber, content));
        }
        #endregion

        #region Generic Interface Wrappers

        /// <summary>
        /// Produces server + "/api/v1/DRALANO/" + client id + "/" + controller + "/" + verb. For
        /// example, the Activity controller with the verb "activities-all" yields
        /// "{server}/api/v1/DRALANO/{clientId}/Activity/activities-all". The server URL must not
        /// end with a slash, or the result contains "//".
        /// </summary>
        public string FormatTelehealthUrl(ObjectContext oc, string controller, string verb) {
            string serverUrl = _dralerexTelehealthConfigService.GetTelehealthServerUrl(oc);
            string clientId = _dralerexTelehealthConfigService.GetSalesforceClientId(oc);

            string targetUrl = serverUrl + "/" + _urlStart + "/DRALANO/" + clientId + "/" + controller + "/" + verb;

            return targetUrl;
        }

        public CommandResult SendSMS(ObjectContext objectContext, string toPhoneNumber, string content) {
            // Delegates entirely to the transmission service; the result and any failure come from
            // there.
            return _dralerexTelehealthServiceTransmission.SendSMS(objectContext, toPhoneNumber, content);
        }

        #region Telehealth Service Transmission

        public bool RefreshClientRegistration(ObjectContext objectContext) {
            // These wrappers forward to the transmission service unchanged, so their results and
            // exceptions are those of that service.
            return _dralerexTelehealthServiceTransmission.RefreshClientRegistration(objectContext);
        }

        public CommandResult<string> SendTelehealthAppointment(ObjectContext objectContext, Guid appointmentUid) {
            return _dralerexTelehealthServiceTransmission.SendTelehealthAppointment(objectContext, appointmentUid);
        }

        public CommandResult SendTelehealthAppointmentCancel(ObjectContext objectContext, Guid appointmentUid) {
            return _dralerexTelehealthServiceTransmission.SendTelehealthAppointmentCancel(objectContext, appointmentUid);
        }

        public CommandResult<string> SendTelehealthAppointmentParticipantUninvited(ObjectContext objectContext, Guid appointmentTelehealthParticipantUid) {
            return _dralerexTelehealthServiceTransmission.SendTelehealthAppointmentParticipantUninvited(objectContext, appointmentTelehealthParticipantUid);
        }

        public CommandResult<string> SendTelehealthAppointmentParticipant(ObjectContext objectContext, Guid appointmentTelehealthParticipantUid) {
            return _dralerexTelehealthServiceTransmission.SendTelehealthAppointmentParticipant(objectContext, appointmentTelehealthParticipantUid);
        }

        public CommandResult<ActivityDto> PollForActivityUpdates(ObjectContext objectContext, long lastAnchor) {
            ActivityDto retObject = null;
            // The URL starts empty so FormatErrorMessage still has a value if the failure happens
            // before the URL is built.
            string url = "";
            try {
                HttpClient httpClient = GetHttpClient();

                // GetClientDto throws when objectContext is null and loads the practice settings;
                // any such exception ends in the catch below.
                ClientDto thisClient = GetClientDto(objectContext);

                // The anchor is appended as a final path segment. An anchor of 42 gives
                // ".../Activity/activities-all/42".
                url = FormatTelehealthUrl(objectContext, _urlActivityController, "activities-all") + string.Format("/{0}", lastAnchor);

                HttpRequestMessage httpRequest = new HttpRequestMessage(HttpMethod.Get, url); 
     
                 // Passing false makes a missing key return a failure with its own message. That
                 // return happens before the catch, so nothing is logged or reported.
                 bool apiKeyAdded = AddTelehealthApiKeyToRequest(objectContext, httpRequest, false);
                if (!apiKeyAdded) {
                    return CommandResult.Failure<ActivityDto>("Telehealth ApiKey not found. Client may not be registered with Telehealth Server");
                }

                // .Result blocks the calling thread until the response arrives.
                HttpResponseMessage response = httpClient.SendAsync(httpRequest).Result;
                if (response.IsSuccessStatusCode) {
                    string responseString = response.Content.ReadAsStringAsync().Result;
                    retObject = JsonConvert.DeserializeObject<ActivityDto>(responseString);
                } else {
                    // A 401 returns a plain "Unauthorized" failure with no logging. Any other
                    // error status becomes an exception carrying the status code and the body text
                    // or reason phrase, which the catch below logs and reports.
                    if (response.StatusCode == System.Net.HttpStatusCode.Unauthorized) {
                        return CommandResult.Failure<ActivityDto>("Unauthorized");
                    } else {
                        string errResult = null;
                        errResult = "Result code: " + response.StatusCode.ToString();
                        if (response.Content != null) {
                            errResult += Environment.NewLine + response.Content.ReadAsStringAsync().Result;
                        } else {
                            errResult += Environment.NewLine + "Reason: " + response.ReasonPhrase;
                        }
                        throw new Exception(errResult);
                    }
                }
            }
            catch (Exception ex) {
                // Unlike the customization methods, which return the formatted message, this
                // failure carries ex.ToString().
                var msg = FormatErrorMessage("Failed to retrieve activity list from Telehealth Server", url, ex);
                _logger.Instance().Error(msg, ex);
                AddToErrorReport(objectContext, msg, ex, new StackTrace(true));
                return CommandResult.Failure<ActivityDto>(ex.ToString());
            }
            // If the body deserializes to null (for example the JSON literal null), the success
            // result holds null.
            return CommandResult.Success(retObject);
        }

        public CommandResult<PatientConnectConfigurationConsentDto> GetConfiguredConsentLanguage(ObjectContext objectContext) {
            string url = string.Empty;
            try {
                HttpClient httpClient = GetHttpClient();
                // Both consent methods use the "consent" verb on the ClientCustomization
                // controller, with GET to read and POST to update.
                url = FormatTelehealthUrl(objectContext, _urlClientCustomizationController, @"consent");

                HttpRequestMessage httpRequest = new HttpRequestMessage(HttpMethod.Get, url);

                // With the default throwIfMissing, a missing key throws inside the try. The caller
                // then gets a logged, reported failure instead of an exception.
                AddTelehealthApiKeyToRequest(objectContext, httpRequest);
                HttpResponseMessage response = httpClient.SendAsync(httpRequest).Result;
                if (response.IsSuccessStatusCode) {
                    string responseString = response.Content.ReadAsStringAsync().Result;
                    var consentDto = JsonConvert.DeserializeObject<ClientConsentCustomizationDto>(responseString);

                    // Copies the default and custom consent text from the server DTO into the
                    // PatientConnect DTO returned to callers.
                    var retObject = new PatientConnectConfigurationConsentDto() {
                        DefaultConsentText = consentDto.DefaultConsentText,
                        CustomConsentText = consentDto.CustomConsentText
                    };
                    return CommandResult.Success(retObject);
                } else {
                    string errResult = null;
                    errResult = "Result code: " + response.StatusCode.ToString();
                    if (response.Content != null) {
                        errResult += Environment.NewLine + response.Content.ReadAsStringAsync().Result;
                    } else {
                        errResult += Environment.NewLine + "Reason: " + response.ReasonPhrase;
                    }

                    throw new Exception(errResult);
                }
            } catch (Exception ex) {
                var msg = FormatErrorMessage("Failed to get configured consent", url, ex);
                _logger.Instance().Error(msg, ex);
                AddToErrorReport(objectContext, msg, ex, new StackTrace(true));
                return CommandResult.Failure<PatientConnectConfigurationConsentDto>(msg);
            }
        }

        public CommandResult<PatientConnectConfigurationConsentDto> UpdateConfiguredConsentLanguage(ObjectContext objectContext, PatientConnectConfigurationConsentDto configConsentDto, CurrentUserDto currentUser) {
            string url = string.Empty;
            try {
                HttpClient httpClient = GetHttpClient();
                url = FormatTelehealthUrl(objectContext, _urlClientCustomizationController, @"consent");

                HttpRequestMessage httpRequest = new HttpRequestMessage(HttpMethod.Post, url);

                AddTelehealthApiKeyToRequest(objectContext, httpRequest);

                var jsonObj = JsonConvert.SerializeObject(configConsentDto);
                // The DTO is posted as UTF-8 JSON.
                httpRequest.Content = new StringContent(jsonObj, Encoding.UTF8, "application/json");

                HttpResponseMessage response = httpClient.SendAsync(httpRequest).Result;
                if (response.IsSuccessStatusCode) {
                    string responseString = response.Content.ReadAsStringAsync().Result;
                    var consentDto = JsonConvert.DeserializeObject<ClientConsentCustomizationDto>(responseString);

                    var retObject = new PatientConnectConfigurationConsentDto() {
                        DefaultConsentText = consentDto.DefaultConsentText,
                        CustomConsentText = consentDto.CustomConsentText
                    };

                    // Runs only after a successful response and records the custom text returned
                    // by the server, not the text submitted. If currentUser is null, this throws
                    // after the server has already accepted the update, and the method returns a
                    // failure.
                    WriteAudit(objectContext, retObject.CustomConsentText, "Custom Consent Text Changed", currentUser.UserUid);

                    return retObject;
                } else {
                    string errResult = null;
                    errResult = "Result code: " + response.StatusCode.ToString();
                    if (response.Content != null) {
                        errResult += Environment.NewLine + response.Content.ReadAsStringAsync().Result;
                    } else {
                        errResult += Environment.NewLine + "Reason: " + response.ReasonPhrase;
                    }

                    throw new Exception(errResult);
                }
            } catch (Exception ex) {
                var msg = FormatErrorMessage("Failed to send consent update", url, ex);
                _logger.Instance().Error(msg, ex);
                AddToErrorReport(objectContext, msg, ex, new StackTrace(true));
                return CommandResult.Failure<PatientConnectConfigurationConsentDto>(msg);
            }
        }

        public CommandResult<PatientConnectConfigurationCancellationDto> GetConfiguredCancellationLanguage(ObjectContext objectContext) {
            string url = string.Empty;
            try {
                HttpClient httpClient = GetHttpClient();
                // Both cancellation methods use the "cancellation" verb, with GET to read and POST
                // to update.
                url = FormatTelehealthUrl(objectContext, _urlClientCustomizationController, @"cancellation");

                HttpRequestMessage httpRequest = new HttpRequestMessage(HttpMethod.Get, url);
                AddTelehealthApiKeyToRequest(objectContext, httpRequest);

                HttpResponseMessage response = httpClient.SendAsync(httpRequest).Result;
                if (response.IsSuccessStatusCode) {
                    string responseString = response.Content.ReadAsStringAsync().Result;
                    ClientCancellationCustomizationDto cancelDto = JsonConvert.DeserializeObject<ClientCancellationCustomizationDto>(responseString);

                    // All four text fields are copied: primary and custom alert text, and primary
                    // and custom landing-screen text.
                    var retObject = new PatientConnectConfigurationCancellationDto() {
                        PrimaryAlertText = cancelDto.PrimaryAlertText,
                        CustomAlertText = cancelDto.CustomAlertText,
                        PrimaryLandingScreenText = cancelDto.PrimaryLandingScreenText,
                        CustomLandingScreenText = cancelDto.CustomLandingScreenText
                    };
                    return CommandResult.Success(retObject);
                } else {
                    string errResult = null;
                    errResult = "Result code: " + response.StatusCode.ToString();
                    if (response.Content != null) {
                        errResult += Environment.NewLine + response.Content.ReadAsStringAsync().Result;
                    } else {
                        errResult += Environment.NewLine + "Reason: " + response.ReasonPhrase;
                    }

                    throw new Exception(errResult);
                }
            } catch (Exception ex) {
                var msg = FormatErrorMessage("Failed to get configured cancellation", url, ex);
                _logger.Instance().Error(msg, ex);
                AddToErrorReport(objectContext, msg, ex, new StackTrace(true));
                return CommandResult.Failure<PatientConnectConfigurationCancellationDto>(msg);
            }
        }

        public CommandResult<PatientConnectConfigurationCancellationDto> UpdateConfiguredCancellationLanguage(ObjectContext objectContext, PatientConnectConfigurationCancellationDto configCancellationDto, CurrentUserDto currentUser) {
            string url = string.Empty;
            try {
                HttpClient httpClient = GetHttpClient();
                url = FormatTelehealthUrl(objectContext, _urlClientCustomizationController, @"cancellation");

                HttpRequestMessage httpRequest = new HttpRequestMessage(HttpMethod.Post, url);
                AddTelehealthApiKeyToRequest(objectContext, httpRequest);

                var jsonObj = JsonConvert.SerializeObject(configCancellationDto);
                // The submitted cancellation DTO is posted as UTF-8 JSON.
                httpRequest.Content = new StringContent(jsonObj, Encoding.UTF8, "application/json"); 

                HttpResponseMessage response = httpClient.SendAsync(httpRequest).Result;
                if (response.IsSuccessStatusCode) {
                    string responseString = response.Content.ReadAsStringAsync().Result;
                    ClientCancellationCustomizationDto cancellationDto = JsonConvert.DeserializeObject<ClientCancellationCustomizationDto>(responseString);

                    var retObject = new PatientConnectConfigurationCancellationDto() {
                        PrimaryAlertText = cancellationDto.PrimaryAlertText,
                        CustomAlertText = cancellationDto.CustomAlertText,
                        PrimaryLandingScreenText = cancellationDto.PrimaryLandingScreenText,
                        CustomLandingScreenText = cancellationDto.CustomLandingScreenText
                    };

                    // Each custom text gets its own audit entry with its own description, and
                    // WriteAudit records an empty one as "no custom text". Both audits run before
                    // the result is returned.
                    WriteAudit(objectContext, retObject.CustomAlertText, "Custom Cancellation Dialog Text Changed", currentUser.UserUid);
                    WriteAudit(objectContext, retObject.CustomLandingScreenText, "Custom Cancellation Landing Screen Text Changed", currentUser.UserUid);
                    return retObject;
                } else {
                    string errResult = null;
                    errResult = "Result code: " + response.StatusCode.ToString();
                    if (response.Content != null) {
                        errResult += Environment.NewLine + response.Content.ReadAsStringAsync().Result;
                    } else {
                        errResult += Environment.NewLine + "Reason: " + response.ReasonPhrase;
                    }

                    throw new Exception(errResult);
                }
            } catch (Exception ex) {
                var msg = FormatErrorMessage("Failed to send configured cancellation update", url, ex);
                _logger.Instance().Error(msg, ex);
                AddToErrorReport(objectContext, msg, ex, new StackTrace(true));
                return CommandResult.Failure<PatientConnectConfigurationCancellationDto>(msg);
            }
        }
        #endregion

        #region Utility Functions
        /// <summary>
        /// Adds the key as an "ApiKey" request header. By default a null or empty key throws; with
        /// throwIfMissing false it returns false and leaves the request unchanged.
        /// </summary>
        public bool AddTelehealthApiKeyToRequest(ObjectContext objectContext, HttpRequestMessage request, bool throwIfMissing = true) {
            string apiKey = _dralerexTelehealthConfigService.GetTelehealthApiKey(objectContext);
            if (String.IsNullOrEmpty(apiKey)) {
                if (throwIfMissing) {
                    throw new Exception("Missing Telehealth ApiKey. Client may not be properly registered");
                } else {
                    return (false);
                }
            }

            request.Headers.Add("ApiKey", apiKey);
            return (true);
        }

        /// <summary>
        /// Builds the local message, then "URL: " and the URL, then "ERROR: " and the exception
        /// message when it is non-empty, and finally the full ex.ToString(). Each part goes on its
        /// own line.
        /// </summary>
        public string FormatErrorMessage(string localMessage, string url, Exception ex) {
            string msg = localMessage + Environment.NewLine + "URL: " + url;
            if (!String.IsNullOrEmpty(ex.Message)) {
                msg += Environment.NewLine + "ERROR: " + ex.Message;
            }
            msg += Environment.NewLine + ex.ToString();
            return (msg);
        }

        public void AddToErrorReport(ObjectContext oc, string message, Exception ex, StackTrace stackTrace) {
            // Opens a DBContext on the same server and database as the context's data store. The
            // exception is filed with the stack trace captured at the catch site, under a fixed
            // description.
            var db = new DBContext(oc.DbDataStore.DatabaseServer, oc.DbDataStore.Database);
            ErrorReport.ReportException(db, ex, stackTrace, "Teleheath server communication exception", null, "", null);
        }

        public AddParticipantToExistingEncounterRequestDto GetAddParticipantDto(AppointmentTelehealthParticipant participant) {
            // The server receives the appointment uid and the participant uid as strings, as
            // reference ids, along with the participant's first and last names.
            AddParticipantToExistingEncounterRequestDto participantDto = new AddParticipantToExistingEncounterRequestDto() {
                EncounterReferenceId = participant.Appointment.AppointmentUid.ToString(),
                ParticipantReferenceId = participant.ParticipantUid.ToString(),
                FirstName = participant.Participant.FirstName,
                LastName = participant.Participant.LastName
            };

            return (participantDto);
        }

        public UninviteParticipantRequestDto GetUninviteParticipantRequestDto(AppointmentTelehealthParticipant participant) {
            // Same two reference ids as the add request, without the names.
            UninviteParticipantRequestDto participantDto = new UninviteParticipantRequestDto() {
                EncounterReferenceId = participant.Appointment.AppointmentUid.ToString(),
                ParticipantReferenceId = participant.ParticipantUid.ToString()
            };

            return (participantDto);
        }

        public ClientDto GetClientDto(ObjectContext objectContext) {
            if (objectContext == null) {
                throw new Exception("GetCustomerNumber called with null object context.");
            }

            PracticeSettings practice = PracticeSettings.GetPracticeSettings(objectContext);
            // Practice name, main phone and state come from practice settings, and the client id
            // comes from configuration. The state uses ?., so a missing main address gives a null
            // state, but the main phone must exist.
            ClientDto thisClient = new ClientDto() {
                CustomerName = practice.Name,
                SalesforceClientId = _dralerexTelehealthConfigService.GetSalesforceClientId(objectContext),
                ProductReferenceId = _productId,
                MainPhone = practice.MainPhone.PhoneNumber,
                AddressState = practice.MainAddress?.State
            };

            return (thisClient);
        }

        public void WriteAudit(ObjectContext objectContext, string changes, string description, Guid userUid) {
            // A null or empty change text is stored as "no custom text". Each entry uses
            // TelehealthAuditType and the acting user's uid, with Guid.Empty in the next argument.
            _auditService.WriteAuditWithSave(objectContext, !string.IsNullOrEmpty(changes) ? changes : "no custom text", userUid, Guid.Empty, TelehealthAuditType, description, null);
        }

        public HttpClient GetHttpClient() {
            // Creates a new handler and client on every call. The validation callback returns true
            // only when SslPolicyErrors is None, so a server certificate with any validation error
            // makes the request throw; the callers' catch blocks report that exception.
            var handler = new WebRequestHandler();
            handler.ServerCertificateValidationCallback +=
            (sender, certificate, chain, errors) => {
                return errors == System.Net.Security.SslPolicyErrors.None;
            };

            return new HttpClient(handler);
        }

        public void SetTransmissionService(IDralerexTelehealthServiceTransmission transmissionService) {
            // Replaces the transmission service used by every later send and pass-through call on
            // this instance.
            _dralerexTelehealthServiceTransmission = transmissionService;
        }
  
        #endregion
        #endregion
    }
}
