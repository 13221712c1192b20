/*
 * Sends a notification to an account responsible party. It follows the same steps as the patient
 * provider, but the responsible party's uid serves as the template root and as the callback
 * argument, and it goes to a request creator for responsible parties. The assembled
 * NotificationRequest goes to the shared sending service, whose status is returned unchanged.
 */
using cyviRix.FrameworkBO.FormattingTemplates;
using cyviRix.FrameworkBO.Services.Notifications.Interfaces;
using cyviRix.FrameworkBO.Services.Notifications.Models;

namespace FrameworkBO.Server.Notifications.NotificationSending
{
    // #######################################################
    public class SendResponsiblePartyNotificationProvider : ISendResponsiblePartyNotificationProvider
    {
        private readonly INotificationEventCallbackDirectory notificationEventCallbackDirectory;
        private readonly IAccountResponsiblePartyNotificationRequestCreator accountResponsiblePartyNotificationRequestCreator;
        private readonly INotificationSendingService notificationSendingService;

        // ####################################################################
        public SendResponsiblePartyNotificationProvider(
            IAccountResponsiblePartyNotificationRequestCreator accountResponsiblePartyNotificationRequestCreator,
            INotificationSendingService notificationSendingService,
            INotificationEventCallbackDirectory notificationEventCallbackDirectory)
        {
            this.accountResponsiblePartyNotificationRequestCreator = accountResponsiblePartyNotificationRequestCreator;
            this.notificationSendingService = notificationSendingService;
            this.notificationEventCallbackDirectory = notificationEventCallbackDirectory;
        }

        // #######################################################################################
        public NotificationStatus Send(SendResponsiblePartyNotificationRequest srpnr)
        {
            // Pairs the chosen template with the responsible party as its root object.
            var formattingTemplateIdentifier  = new FormattingTemplateIdentifier
                { FormattingTemplateUid = srpnr.FormattingTemplateId, RootObjectUid = srpnr.AccountResponsiblePartyUid };

            // The callback is resolved before the request is built, so the creator always receives
            // either the caller's definition or the directory's one for this send group.
            NotificationRequest request = 
                accountResponsiblePartyNotificationRequestCreator.CreateRequest(srpnr.AccountResponsiblePartyUid,
                    formattingTemplateIdentifier,
                    srpnr.SendingPrmUserUid,
                    srpnr.SendGroup,
                    GetCallbackHandler(srpnr),
                    srpnr.SendEmailIfConfigured,
                    srpnr.SendSmsIfConfigured,
                    srpnr.EmailSubject);

            return notificationSendingService.SendNotification(request);
        }

        // ####################################################################################################################
        private NotificationEventCallbackDefinition GetCallbackHandler(SendResponsiblePartyNotificationRequest srpnr)
        {
            // Any callback name containing NullNotificationEventCallbackHandler is treated as no
            // callback; a null definition or a null name throws here.
            if (!srpnr.NotificationEventCallbackDefinition.CallbackAqn.Contains("NullNotificationEventCallbackHandler"))
            {
                return srpnr.NotificationEventCallbackDefinition;
            }

            string callbackAqn = notificationEventCallbackDirectory.GetAqn(srpnr.SendGroup);
            // The replacement carries only Uid1, set to the responsible party uid; for send group
            // G it uses whatever name the directory returns for G.
            return new NotificationEventCallbackDefinition
            { CallbackAqn = callbackAqn, CallbackArgs = new NotificationEventCallbackArgs { Uid1 = srpnr.AccountResponsiblePartyUid } };
        }
    }
}
