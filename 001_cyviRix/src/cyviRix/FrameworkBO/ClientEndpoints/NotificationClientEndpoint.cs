/*
 * Exposes notification operations by delegating to lookup services, senders and the notification
 * configuration. The three-argument constructor sets only the email and SMS dependency-status
 * lookups and the permission lookup. The seven-argument constructor chains to it and adds the
 * patient and responsible-party senders, the general sending service and the configuration. The
 * send methods and IsEmailSendingEnabled therefore need the longer constructor; built with the
 * shorter one, their fields stay null and calling them throws. The status and permission getters
 * work with either constructor and return the services' results unchanged.
 */
using cyviRix.Framework.CustomAttributes;
using System.Xml.Serialization;
using System.ServiceModel;
using cyviRix.FrameworkBO.Util.SMSServices;
using cyviRix.FrameworkBO.Repositories.Models;
using System.IO.Ports;
using FrameworkBO.MobileNeo;
using System.IO.Pipes;
using System.Dynamic;
using cyviRix.FrameworkBO.Services.Notifications.DependencyStatus.Models;
using cyviRix.FrameworkBO.Services.Notifications.Interfaces;
using cyviRix.FrameworkBO.Services.Notifications.Models;
using EmailDependencyStatusesDto = cyviRix.FrameworkBO.Services.Notifications.Models.EmailDependencyStatusesDto;

namespace cyviRix.FrameworkBO.ClientEndpoints
{
    [CustomInstanceCreator(typeof(Util.DependencyResolver.DependencyInjectionCreator))]
    public class NotificationClientEndpoint : Interfaces.ClientEndpoints.INotificationClientEndpoint
    {
        private readonly IEmailDependencyStatusLookupService emailDependencyStatusLookupService;
        private readonly ISmsDependencyStatusLookupService smsDependencyStatusLookupService;
        private readonly INotificationPermisionStatusLookupService notificationPermisionStatusLookupService;
        /// <summary>
        /// Sets only the three lookup services. The sender and configuration fields declared below
        /// stay null when this constructor is used on its own.
        /// </summary>
        public NotificationClientEndpoint(IEmailDependencyStatusLookupService emailDependencyStatusLookupService, ISmsDependencyStatusLookupService smsDependencyStatusLookupService, INotificationPermisionStatusLookupService notificationPermisionStatusLookupService)
        {
            this.emailDependencyStatusLookupService = emailDependencyStatusLookupService;
            this.smsDependencyStatusLookupService = smsDependencyStatusLookupService;
            this.notificationPermisionStatusLookupService = notificationPermisionStatusLookupService;
        }

        /// <summary>
        /// These four fields are assigned only by the longer constructor.
        /// </summary>
        private readonly ISendPatientNotificationProvider sendPatientNotificationProvider;
        private readonly ISendResponsiblePartyNotificationProvider sendResponsiblePartyNotificationProvider;
        private readonly INotificationSendingService notificationSendingService;
        private readonly Repositories.Interfaces.INotificationConfiguration notificationConfiguration;

        /// <summary>
        /// With the senders behind the send calls and the notification configuration.
        /// </summary>
        public NotificationClientEndpoint(IEmailDependencyStatusLookupService emailDependencyStatusLookupService, ISmsDependencyStatusLookupService smsDependencyStatusLookupService, INotificationPermisionStatusLookupService notificationPermisionStatusLookupService,
            ISendPatientNotificationProvider sendPatientNotificationProvider, ISendResponsiblePartyNotificationProvider sendResponsiblePartyNotificationProvider,
            INotificationSendingService notificationSendingService, Repositories.Interfaces.INotificationConfiguration notificationConfiguration)
            : this(emailDependencyStatusLookupService, smsDependencyStatusLookupService, notificationPermisionStatusLookupService)
        {
            // The chained constructor has already run by this point, so all three lookup fields
            // are set before these four assignments.
            this.sendPatientNotificationProvider = sendPatientNotificationProvider;
            this.sendResponsiblePartyNotificationProvider = sendResponsiblePartyNotificationProvider;
            this.notificationSendingService = notificationSendingService;
            this.notificationConfiguration = notificationConfiguration;
        }

        /// <summary>
        /// The patient provider builds and returns the status; nothing is checked or changed here.
        /// </summary>
        public NotificationStatus SendPatientNotification(SendPatientNotificationRequest request)
        {
            return sendPatientNotificationProvider.Send(request);
        }

        /// <summary>
        /// The same pass-through as the patient send, but using the responsible-party provider.
        /// </summary>
        public NotificationStatus SendResponsiblePartyNotification(SendResponsiblePartyNotificationRequest request)
        {
            return sendResponsiblePartyNotificationProvider.Send(request);
        }

        public bool IsEmailSendingEnabled()
        {
            // Asks the configuration on every call; nothing is cached in the endpoint.
            return notificationConfiguration.IsEmailSendingEnabled();
        }

        /// <summary>
        /// The sending service picks the sender by the request's recipient.
        /// </summary>
        public NotificationStatus SendNotificationRequest(NotificationRequest request)
        {
            return notificationSendingService.SendNotification(request);
        }

        public EmailDependencyStatusesDto GetEmailDependencyStatus()
        {
            // A new lookup runs on each call, and the DTO is returned unchanged.
            var results = emailDependencyStatusLookupService.EmailDependencyStatuses();
            return results;
        }

        public SmsDependencyStatusesDto GetSmsDependencyStatus()
        {
            // The same per-call lookup as the email status, using the SMS lookup service.
            var results = smsDependencyStatusLookupService.SmsDependencyStatuses();
            return results;
        }

        public EmailNotificationPermissionsDto GetEmailNotificationPermissions()
        {
            // Email and SMS permissions both come from the one permission lookup service, through
            // separate methods.
            var results = notificationPermisionStatusLookupService.GetEmailNotificationPermissions();
            return results;
        }

        public SmsNotificationPermissionsDto GetSmsNotificationPermissions()
        {
            var results = notificationPermisionStatusLookupService.GetSmsNotificationPermissions();
            return results;
        }

    }
}
