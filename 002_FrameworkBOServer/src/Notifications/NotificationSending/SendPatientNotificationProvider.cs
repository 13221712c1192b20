/*
 * Sends a notification to a patient. It builds a formatting-template identifier rooted at the
 * patient, picks the event callback, has the request creator assemble a full NotificationRequest,
 * and hands that request to the sending service, whose status it returns. Choosing the callback is
 * the only logic here: a callback supplied by the caller is kept unless it names the null handler,
 * in which case a callback is looked up from the directory by send group.
 */
using cyviRix.FrameworkBO.FormattingTemplates;
using cyviRix.FrameworkBO.Services.Notifications.Interfaces;
using cyviRix.FrameworkBO.Services.Notifications.Models;


namespace FrameworkBO.Server.Notifications.NotificationSending
{
    public class SendPatientNotificationProvider : ISendPatientNotificationProvider
    {
        private readonly INotificationEventCallbackDirectory notificationEventCallbackDirectory;
        private readonly INotificationSendingService notificationSendingService;
        private readonly IPatientNotificationRequestCreator patientNotificationRequestCreator;

        // #################################################################
        public SendPatientNotificationProvider(IPatientNotificationRequestCreator patientNotificationRequestCreator,
            INotificationSendingService notificationSendingService,
            INotificationEventCallbackDirectory notificationEventCallbackDirectory)
        {
            this.patientNotificationRequestCreator = patientNotificationRequestCreator;
            this.notificationSendingService = notificationSendingService;
            this.notificationEventCallbackDirectory = notificationEventCallbackDirectory;
        }
        
        // ####################################################################################
        public NotificationStatus Send(SendPatientNotificationRequest spnr)
        {
            // Pairs the chosen template with the patient as its root object.
            FormattingTemplateIdentifier formattingTemplateId = new FormattingTemplateIdentifier() 
                    {FormattingTemplateUid = spnr.FormattingTemplateId, RootObjectUid = spnr.PatientUid };

            NotificationRequest request = 
                    patientNotificationRequestCreator.CreateRequest(
                            spnr.PatientUid,
                            formattingTemplateId,
                            spnr.SendingPrmUserUid,
                            spnr.SendGroup,
                            GetCallbackHandler(spnr),
                            spnr.SendEmailIfConfigured,
                            spnr.SendSmsIfConfigured,
                            spnr.EmailSubject);
            

            return notificationSendingService.SendNotification(request);
        }

        // ##################################################################################################################
        private NotificationEventCallbackDefinition GetCallbackHandler(SendPatientNotificationRequest spnr)
        {
            // Matches on the text of the callback name, so any name containing
            // NullNotificationEventCallbackHandler counts as no callback; the definition and its
            // CallbackAqn must be non-null or this line throws.
            if(!spnr.NotificationEventCallbackDefinition.CallbackAqn.Contains("NullNotificationEventCallbackHandler"))
            {
                return spnr.NotificationEventCallbackDefinition;
            }

            // For example, a request that names the null handler and has send group G gets the
            // directory's name for G, with the patient uid passed as Uid1.
            string callbackAqn = notificationEventCallbackDirectory.GetAqn(spnr.SendGroup);
            return new NotificationEventCallbackDefinition
                {CallbackAqn = callbackAqn, CallbackArgs = new NotificationEventCallbackArgs { Uid1=spnr.PatientUid }};
        }
    }
}
