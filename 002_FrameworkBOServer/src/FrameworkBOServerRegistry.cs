/*
 * Sets up the StructureMap container for the server. An assembly scan first binds interfaces by
 * naming convention and gathers implementations of the listed plug-in interfaces. Explicit For/Use
 * lines then bind chosen implementations for attachments, the Connect provider, email, SMS,
 * auditing, security, notifications, InteliChart, document generation and PDF work. Several
 * notification interfaces get more than one named instance, so callers can take them together or
 * pick one by name. The cache binding adds a decorator around every resolved cache, and one PDF
 * type is held as a container singleton.
 */
using AppService.Caching.InMemory;
using AppService.Core.Services.Users;
using FrameworkBO.FormattingTemplates;
using FrameworkBO.MobileLogging;
using FrameworkBO.Server.Caching;
using FrameworkBO.Server.Connect.Interfaces;
using FrameworkBO.Server.Connect.Providers.VALVIVEX;
using FrameworkBO.Server.Connect.Providers.VALVIVEX.Interfaces;
using FrameworkBO.Server.Email.Interfaces;
using FrameworkBO.Server.Email.Providers.SendGrid;
using FrameworkBO.Server.Interfaces.AiDocumentLinking;
using FrameworkBO.Server.Interfaces.DocumentGeneration;
using FrameworkBO.Server.Interfaces.InteliChart;
using FrameworkBO.Server.Interfaces.Security;
using FrameworkBO.Server.Interfaces.Versions;
using FrameworkBO.Server.InteliChart.Messages.Importing;
using FrameworkBO.Server.InteliChart.PatientInteraction;
using FrameworkBO.Server.InteliChart.PatientInteraction.SecureMessaging;
using FrameworkBO.Server.Notifications.CorporationNotification;
using FrameworkBO.Server.Notifications.CorporationNotification.BusinessLogic;
using FrameworkBO.Server.Notifications.CorporationNotification.Interfaces;
using FrameworkBO.Server.Notifications.NotificationDocumentGeneration.Interfaces;
using FrameworkBO.Server.Notifications.NotificationEvents.ApplicationEvents;
using FrameworkBO.Server.Notifications.NotificationEvents.Interfaces;
using FrameworkBO.Server.Notifications.PersonNotification;
using FrameworkBO.Server.Notifications.PersonNotification.BusinessLogic;
using FrameworkBO.Server.Notifications.PersonNotification.Interfaces;
using FrameworkBO.Server.PDF;
using FrameworkBO.Server.Security;
using FrameworkBO.Server.SMSMessaging;
using FrameworkBO.Util;
using FrameworkBO.Util.AttachmentOutput;
using cyviRix.FrameworkBO.BatchProcessHandlers.PatientMarketing;
using cyviRix.FrameworkBO.BatchProcessHandlers.Statements;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.Interfaces.Appointments;
using cyviRix.FrameworkBO.Interfaces.PDFAttachment;
using cyviRix.FrameworkBO.Interfaces.Util;
using ServerCustomChartPrint = cyviRix.FrameworkBO.Util.ServerCustomChartPrint;
using cyviRix.FrameworkBO.Services.Notifications;
using cyviRix.FrameworkBO.Services.Notifications.Interfaces;
using StructureMap;

namespace FrameworkBO.Server
{
    public class FrameworkBOServerRegistry : Registry
    {
        public FrameworkBOServerRegistry()
        {
            Scan(
                x =>
                {
                    // Only the assembly that holds this registry is scanned, so types in other
                    // assemblies are not picked up by this scan and need the explicit lines below.
                    x.AssemblyContainingType<FrameworkBOServerRegistry>();
                    // Default conventions bind each interface to the class implementing it whose
                    // name is the interface name without the leading I.
                    x.WithDefaultConventions();

                    // AddAllTypesOf registers every concrete implementation of the interface found
                    // in the scanned assembly. Consumers can then receive them together as a
                    // collection or fetch them with GetAllInstances. Adding a new statement
                    // action, sender, menu item or external material strategy class is enough for
                    // it to join its set.
                    x.AddAllTypesOf<Partner.Statements.Interfaces.IPartnerStatementAction>();
                    x.AddAllTypesOf<IPersonNotificationSender>();
                    x.AddAllTypesOf<ICorporationNotificationSender>();
                    x.AddAllTypesOf<INotificationDocumentGeneratorService>();
                    x.AddAllTypesOf<IAllowedEmailAddressForPersonLookupBySendGroup>();
                    x.AddAllTypesOf<IAllowedEmailAddressForCorporationLookupBySendGroup>();
                    x.AddAllTypesOf<IAllowedEmailAddressForCorporationLookupBySendGroup>();
                    x.AddAllTypesOf<INotificationGlobalEventCallbackHandler>();
                    x.AddAllTypesOf<INotificationSender>();
                    x.AddAllTypesOf<IPersonNotificationSender>();
                    x.AddAllTypesOf<IOutboundNotificationSenderService>();
                    x.AddAllTypesOf<Interfaces.PatientMenu.IPatientMenuItem>();
                    x.AddAllTypesOf<ExternalMaterial.Strategies.IExternalMaterialStrategy>();

                    // The closed ISpecificSettingLoader<object> covers loaders of object, and the
                    // open generic call on the next line takes implementations for any type
                    // argument.
                    x.AddAllTypesOf<Interfaces.UserSettings.ISpecificSettingLoader<object>>();
                    x.AddAllTypesOf(typeof(Interfaces.UserSettings.ISpecificSettingLoader<>));
                    // The open generic form gathers IInstanceTypeAsGuidIdFactory implementations
                    // for every type argument they close.
                    x.AddAllTypesOf(typeof(cyviRix.FrameworkBO.Interfaces.Util.ServiceUtils.IInstanceTypeAsGuidIdFactory<>));
                    
                    // InteliChart payloads, polling processors, request processors and message
                    // update importers are gathered as plug-in sets in the same way.
                    x.AddAllTypesOf<FrameworkBO.Server.InteliChart.Interfaces.IInteliChartPayloads>();
                    x.AddAllTypesOf<FrameworkBO.Server.InteliChart.Interfaces.IInteliChartPollingProcessor>();
                    x.AddAllTypesOf<FrameworkBO.Server.InteliChart.Interfaces.IInteliChartRequestProcessor>();
                    x.AddAllTypesOf<FrameworkBO.Server.InteliChart.Messages.Importing.IIcMessageUpdateImporter>();
                    
                    // Each class implementing IIcCallbackEventRequestHandler<T> for a specific T
                    // is registered under that closed interface. Asking for the handler of one
                    // event type therefore resolves that type's own class.
                    x.ConnectImplementationsToTypesClosing(typeof(FrameworkBO.Server.InteliChart.Interfaces.IIcCallbackEventRequestHandler<>));

                    // Keeps ServerFoxitService out of the convention scan; PDF utilities are
                    // reached through the IPdfUtilFactory binding to ServerFoxitServiceFactory
                    // further down.
                    x.ExcludeType<FrameworkBO.Server.PDF.ServerFoxitService>();
                });

            // Attachment conversion and attachment header/footer output both use the server
            // implementations.
            For<IAttachmentConverterService>().Use<ServerAttachmentConverterService>();
            For<IAttachmentOutputHeadersAndFootersService>().Use<ServerAttachmentOutputHeadersAndFootersService>();

            // The Connect provider service, API wrapper, HTTP client and both utility interfaces
            // are all bound to the Cgm-prefixed classes, so the whole provider chain is set here
            // together.
            For<FrameworkBO.Server.Connect.Interfaces.IConnectProviderService>().Use<CgmConnectService>();
            For<IValvivexConnectApiWrapper>().Use<CgmConnectApiWrapper>();
            For<IValvivexConnectHttpClient>().Use<CgmConnectHttpClient>();
            For<FrameworkBO.Server.Connect.Providers.VALVIVEX.Utilities.IValvivexConnectMappingUtilities>().Use<FrameworkBO.Server.Connect.Providers.VALVIVEX.Utilities.CgmConnectMappingUtilities>();
            For<FrameworkBO.Server.Connect.Providers.VALVIVEX.Utilities.IValvivexConnectUtilities>().Use<FrameworkBO.Server.Connect.Providers.VALVIVEX.Utilities.CgmConnectUtilities>();
            // App server auditing goes to NonBlockingAuditor, and SMS sending goes to the Twilio
            // SMSService class.
            For<cyviRix.Framework.Interfaces.IAppServerAuditor>().Use<cyviRix.Framework.Audit.NonBlockingAuditor>();
            For<cyviRix.FrameworkBO.Services.SMSMessaging.Interfaces.ISMSService>().Use<cyviRix.FrameworkBO.Util.Notifications.Twilio.SMSService>();
            For<ICurrentUserSecurityService>().Use<FrameworkBO.Server.Security.AppServerCurrentUserSecurityService>();
            // The email provider, suppression and activation interfaces all map to SendGrid
            // classes, so these three lines change together if the provider changes.
            For<cyviRix.FrameworkBO.Services.Email.Interfaces.IEmailProviderService>().Use<SendGridEmailService>();
            For<IEmailProviderSuppressionService>().Use<SendGridSuppressionService>();
            For<IIEmailProviderActivationService>().Use<SendGridEmailActivationService>();

            // Each callback handler is registered under a name equal to its class name. A caller
            // can resolve a specific handler by that string or take all of them.
            For<INotificationEventCallbackHandler>().Use<PatientMarketingNotificationEventCallbackHandler>().Named("PatientMarketingNotificationEventCallbackHandler");
            For<INotificationEventCallbackHandler>().Use<StatementsNotificationEventCallbackHandler>().Named("StatementsNotificationEventCallbackHandler");
            For<INotificationEventCallbackHandler>().Use<NullNotificationEventCallbackHandler>().Named("NullNotificationEventCallbackHandler");

            For<INotificationEventCallbackHandler>().Use<PatientNotificationEventCallbackHandler>().Named("PatientNotificationEventCallbackHandler");
            For<INotificationEventCallbackHandler>().Use<PatientPortalNotificationEventCallbackHandler>().Named("PatientPortalNotificationEventCallbackHandler");

            // Corporation and person senders are named INotificationSender instances, and
            // INotificationSendingProvider gets the single named ServerNotificationSendingService.
            For<INotificationSender>().Use<CorporationNotificationSenderService>().Named("CorporationNotificationSenderService");
            For<INotificationSender>().Use<PersonNotificationSenderService>().Named("PersonNotificationSenderService");
            For<INotificationSendingProvider>().Use<ServerNotificationSendingService>().Named("ServerNotificationSendingService");

            // Email and SMS are the two named IPersonNotificationSender channels.
            For<IPersonNotificationSender>().Use<PersonNotificationEmailSender>().Named("PersonNotificationEmailSender");
            For<IPersonNotificationSender>().Use<PersonNotificationSmsMessageSender>().Named("PersonNotificationSmsMessageSender");

            For<cyviRix.FrameworkBO.Interfaces.ITextControlFactory>().Use<PrmServerTextControlFactory>();
            // ServerCustomChartPrint here is the alias from the using directive for
            // cyviRix.FrameworkBO.Util.ServerCustomChartPrint.
            For<FrameworkBO.Server.Interfaces.DocumentGeneration.ICustomChartPrint>().Use<ServerCustomChartPrint>();

            For<FrameworkBO.Server.Interfaces.InteliChart.IIcSendMessageToPatientEndpointService>().Use<IcSendMessageToPatientService>();
            For<FrameworkBO.Server.Interfaces.InteliChart.IIcDeleteMessageEndpointService>().Use<IcDeleteMessageService>();
            // A request for CyviRixlHistoryUpdateMessageCreator yields a
            // MedicalHistoryUpdateMessageCreator.
            For<CyviRixlHistoryUpdateMessageCreator>().Use<MedicalHistoryUpdateMessageCreator>();
            // The AI document linking job runner is the unlinked-documents runner.
            For<FrameworkBO.Server.Interfaces.AiDocumentLinking.IAidlDocumentLinkingJobRunner>().Use<FrameworkBO.Server.AiDocumentLinking.UnlinkedDocuments.AidlUnlinkedDocumentJobRunner>();
            
            // Every cache resolved through the container is wrapped in PartitionedDralanoCache,
            // which is given the current user context for client affinity.
            For<IDralanoCache>().Use<DralanoCache>()
                .DecorateWith("Client Affinity Cache Decorator", (context, cache) => new PartitionedDralanoCache(cache, context.GetInstance<ICurrentUserContext>()));

            // One FoxitSingletonWithLogging exists for the container's lifetime and is shared by
            // every consumer that resolves it.
            ForConcreteType<cyviRix.FrameworkBO.PDFAttachment.FoxitSingletonWithLogging>().Configure.Singleton();
            For<IPdfUtilFactory>().Use<ServerFoxitServiceFactory>();
            // SMS configuration, partner repository and response handling are bound to the classes
            // in cyviRix.FrameworkBO.Util.SMSServices.
            For<cyviRix.FrameworkBO.Services.SMSMessaging.Interfaces.ISMSConfigurationService>().Use<cyviRix.FrameworkBO.Util.SMSServices.SMSConfigurationService>();
            For<cyviRix.FrameworkBO.Services.SMSMessaging.Interfaces.ISMSIntegrationPartnerRepository>().Use<cyviRix.FrameworkBO.Util.SMSServices.SMSIntegrationPartnerRepository>();
            For<FrameworkBO.Server.SMSMessaging.SMSServices.ISMSResponseService>().Use<cyviRix.FrameworkBO.Util.SMSServices.SMSResponseService>();
            // INotificationEventLookup and INotificationGlobalEventDispatch each exist in two
            // namespaces, and the four lines bind both forms to the same concrete classes. Code
            // using either namespace gets NotificationEventLookup and
            // NotificationGlobalEventDispatch.
            For<cyviRix.FrameworkBO.Services.Notifications.NotificationEvents.Interfaces.INotificationEventLookup>().Use<FrameworkBO.Server.Notifications.NotificationEvents.Factories.NotificationEventLookup>();
            For<cyviRix.FrameworkBO.Services.Notifications.NotificationEvents.Interfaces.INotificationGlobalEventDispatch>().Use<FrameworkBO.Server.Notifications.NotificationEvents.GlobalEvents.NotificationGlobalEventDispatch>();
            For<FrameworkBO.Server.Notifications.NotificationEvents.Interfaces.INotificationEventLookup>().Use<FrameworkBO.Server.Notifications.NotificationEvents.Factories.NotificationEventLookup>();
            For<cyviRix.FrameworkBO.Services.Notifications.Interfaces.INotificationGlobalEventDispatch>().Use<FrameworkBO.Server.Notifications.NotificationEvents.GlobalEvents.NotificationGlobalEventDispatch>();
        }
    }
}
