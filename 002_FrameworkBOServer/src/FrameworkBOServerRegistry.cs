using AppService.Caching.InMemory;
using AppService.Core.Services.Users;
using FormattingPX;
using FrameworkBO.FormattingTemplates;
using FrameworkBO.MedSpa.Documents.ConsentForms;
using FrameworkBO.MobileLogging;
using FrameworkBO.PDFAttachment;
using FrameworkBO.ServicesHelpers;
using FrameworkBO.Server.Caching;
using FrameworkBO.Server.Connect.Interfaces;
using FrameworkBO.Server.Connect.Providers.VALVIVEX;
using FrameworkBO.Server.DataServices.Frameworks;
using FrameworkBO.Server.Email.Interfaces;
using FrameworkBO.Server.Email.Providers.SendGrid;
using FrameworkBO.Server.ElectronicDocumentDelivery.Notifications;
using FrameworkBO.Server.FormattingTemplates;
using FrameworkBO.Server.Interfaces.Appointments;
using FrameworkBO.Server.Interfaces.AiDocumentLinking;
using FrameworkBO.Server.Interfaces.Barcodes;
using FrameworkBO.Server.Interfaces.DocumentGeneration;
using FrameworkBO.Server.Interfaces.DrugScreening;
using FrameworkBO.Server.Interfaces.InteliChart;
using FrameworkBO.Server.Interfaces.Patient.InitialForm;
using FrameworkBO.Server.Interfaces.Patient.IntakeForm;
using FrameworkBO.Server.Interfaces.Patient.LabViewing;
using FrameworkBO.Server.Interfaces.Patient.MultfactorAuthentication;
using FrameworkBO.Server.Interfaces.Patient.Reports;
using FrameworkBO.Server.Interfaces.Pharmacy.EpcsOrder;
using FrameworkBO.Server.Interfaces.Prescriptions.SigValidations;
using FrameworkBO.Server.Interfaces.Security;
using FrameworkBO.Server.Interfaces.Sigwriter;
using FrameworkBO.Server.Interfaces.Surescripts.PlanList;
using FrameworkBO.Server.Interfaces.Util.MemoryLeak;
using FrameworkBO.Server.Interfaces.Versions;
using FrameworkBO.Server.InteliChart.Messages.Exporting;
using FrameworkBO.Server.InteliChart.Messages.Importing;
using FrameworkBO.Server.InteliChart.PatientInteraction;
using FrameworkBO.Server.InteliChart.PatientInteraction.FrontOffice;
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
using FrameworkBO.Server.PatientPortal.Interfaces.Admin.PatientPortalAppSettings;
using FrameworkBO.Server.PatientPortal.Interfaces.AppointmentSlots.BookableAppointments;
using FrameworkBO.Server.PatientPortal.Interfaces.Authentication;
using FrameworkBO.Server.PatientPortal.Interfaces.PhoneLogin;
using FrameworkBO.Server.PDF;
using FrameworkBO.Server.PrmWeb.ApptBookingPage.Interfaces.SecureLinks;
using FrameworkBO.Server.Security;
using FrameworkBO.Server.Security.Impl;
using FrameworkBO.Server.Security.Impl.SecuredObject;
using FrameworkBO.Server.Security.Impl.SecuredObject.Preloaders;
using FrameworkBO.Server.Security.Interfaces;
using FrameworkBO.Server.Security.Interfaces.MfaCertificate;
using FrameworkBO.Server.Security.Interfaces.MFAExemptRule;
using FrameworkBO.Server.Security.Interfaces.SecuredObject;
using FrameworkBO.Server.Sessions;
using FrameworkBO.Server.SMSMessaging;
using FrameworkBO.Server.SMSMessaging.SMSMessages;
using FrameworkBO.Server.Voice;
using FrameworkBO.ThirdPartyServicesHelpers;
using FrameworkBO.Util;
using FrameworkBO.Util.AWS;
using FrameworkBO.Util.AttachmentOutput;
using FrameworkInterfaces;
using FrameworkInterfaces.Bms.Messages;
using FrameworkInterfaces.Util.Marketing;
using cyviRix.AppService.v1.Frameworks.Core;
using cyviRix.AppService.v1.Frameworks.Core.Options.Sso;
using cyviRix.Framework.Interfaces.AWS;
using cyviRix.Framework.Interfaces.Connect;
using cyviRix.Framework.Interfaces.DataServices;
using cyviRix.Framework.Interfaces.SMSMessaging;
using cyviRix.Framework.Interfaces.Voice;
using cyviRix.FrameworkBO.BatchProcessHandlers.PatientMarketing;
using cyviRix.FrameworkBO.BatchProcessHandlers.Statements;
using cyviRix.FrameworkBO.Decorators.Consent;
using cyviRix.FrameworkBO.Decorators.Patient;
using cyviRix.FrameworkBO.Decorators.Pharmacy;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.Interfaces.Appointments;
using cyviRix.FrameworkBO.Interfaces.MedSpa;
using cyviRix.FrameworkBO.Interfaces.MedSpa.Documents.ConsentForms;
using cyviRix.FrameworkBO.Interfaces.PDFAttachment;
using cyviRix.FrameworkBO.Interfaces.PrmWeb;
using cyviRix.FrameworkBO.Interfaces.SMSMessaging;
using cyviRix.FrameworkBO.Interfaces.Util;
using cyviRix.FrameworkBO.Services.Aws;
using cyviRix.FrameworkBO.Services.Consent;
using cyviRix.FrameworkBO.Services.Http;
using cyviRix.FrameworkBO.Services.MarketingActivation;
using cyviRix.FrameworkBO.Services.Notifications;
using cyviRix.FrameworkBO.Services.Notifications.Interfaces;
using cyviRix.FrameworkBO.Services.Security;
using cyviRix.FrameworkBO.Services.Util;
using Mapper;
using Mapper.Templates;
using MessagePX.BusinessObjects;
using StructureMap;

namespace FrameworkBO.Server
{
    /// <summary>
    /// Registers the server-side services of this assembly in StructureMap: a convention scan
    /// first, then explicit registrations that pick the concrete type for interfaces the scan
    /// leaves ambiguous or wires differently.
    /// </summary>
    public class FrameworkBOServerRegistry : Registry
    {
        public FrameworkBOServerRegistry()
        {
            // The scan runs before the explicit For/Use calls below, so any default picked by
            // convention for the same interface is replaced by the later Use registration.
            Scan(
                x =>
                {
                    // Only this assembly is scanned; implementations living in other assemblies
                    // must be registered explicitly or by another registry.
                    x.AssemblyContainingType<FrameworkBOServerRegistry>();
                    // Default conventions pair an interface IName with a class Name in the scanned
                    // assembly, so renaming either side silently drops that mapping.
                    x.WithDefaultConventions();

                    // AddAllTypesOf registers every implementation so that consumers taking
                    // IEnumerable of the interface receive all of them, not just one default.
                    x.AddAllTypesOf<Partner.Statements.Interfaces.IPartnerStatementAction>();
                    x.AddAllTypesOf<IPersonNotificationSender>();
                    x.AddAllTypesOf<ICorporationNotificationSender>();
                    x.AddAllTypesOf<INotificationDocumentGeneratorService>();
                    x.AddAllTypesOf<IAllowedEmailAddressForPersonLookupBySendGroup>();
                    x.AddAllTypesOf<IAllowedEmailAddressForCorporationLookupBySendGroup>();
                    // Registering the same interface twice in the scan adds no new types; the
                    // duplicate does not change what is resolved.
                    x.AddAllTypesOf<IAllowedEmailAddressForCorporationLookupBySendGroup>();
                    x.AddAllTypesOf<INotificationGlobalEventCallbackHandler>();
                    x.AddAllTypesOf<INotificationSender>();
                    x.AddAllTypesOf<IPersonNotificationSender>();
                    x.AddAllTypesOf<IOutboundNotificationSenderService>();
                    x.AddAllTypesOf<Interfaces.PatientMenu.IPatientMenuItem>();
                    x.AddAllTypesOf<ExternalMaterial.Strategies.IExternalMaterialStrategy>();

                    // The closed object form and the open generic form are both registered, so
                    // loaders are found whether they are requested as
                    // ISpecificSettingLoader<object> or by a specific type argument.
                    x.AddAllTypesOf<Interfaces.UserSettings.ISpecificSettingLoader<object>>();
                    x.AddAllTypesOf(typeof(Interfaces.UserSettings.ISpecificSettingLoader<>));
                    x.AddAllTypesOf(typeof(cyviRix.FrameworkBO.Interfaces.Util.ServiceUtils.IInstanceTypeAsGuidIdFactory<>));
                    
                    x.AddAllTypesOf<FrameworkBO.Server.InteliChart.Interfaces.IInteliChartPayloads>();
                    x.AddAllTypesOf<FrameworkBO.Server.InteliChart.Interfaces.IInteliChartPollingProcessor>();
                    x.AddAllTypesOf<FrameworkBO.Server.InteliChart.Interfaces.IInteliChartRequestProcessor>();
                    x.AddAllTypesOf<FrameworkBO.Server.InteliChart.Messages.Importing.IIcMessageUpdateImporter>();
                    
                    // Each handler is registered against the closed
                    // IIcCallbackEventRequestHandler<T> it implements, so a handler is resolved by
                    // its event type.
                    x.ConnectImplementationsToTypesClosing(typeof(FrameworkBO.Server.InteliChart.Interfaces.IIcCallbackEventRequestHandler<>));

                    // ServerFoxitService is kept out of the scan; PDF utilities are reached
                    // through the factory registered at the end instead of by convention.
                    x.ExcludeType<FrameworkBO.Server.PDF.ServerFoxitService>();
                });

            For<IAttachmentConverterService>().Use<ServerAttachmentConverterService>();
            For<IAttachmentOutputHeadersAndFootersService>().Use<ServerAttachmentOutputHeadersAndFootersService>();

            For<FrameworkBO.Server.Connect.Interfaces.IConnectProviderService>().Use<CgmConnectService>();
            For<ICurrentUserSecurityService>().Use<FrameworkBO.Server.Security.AppServerCurrentUserSecurityService>();
            For<cyviRix.FrameworkBO.Services.Email.Interfaces.IEmailProviderService>().Use<SendGridEmailService>();
            For<IEmailProviderSuppressionService>().Use<SendGridSuppressionService>();
            For<IIEmailProviderActivationService>().Use<SendGridEmailActivationService>();

            // Several handlers share one interface and are told apart only by name; the last Use
            // for an interface becomes its default, so reordering these lines changes what an
            // unnamed request returns.
            For<INotificationEventCallbackHandler>().Use<PatientMarketingNotificationEventCallbackHandler>().Named("PatientMarketingNotificationEventCallbackHandler");
            For<INotificationEventCallbackHandler>().Use<StatementsNotificationEventCallbackHandler>().Named("StatementsNotificationEventCallbackHandler");
            For<INotificationEventCallbackHandler>().Use<NullNotificationEventCallbackHandler>().Named("NullNotificationEventCallbackHandler");

            // The names are plain strings looked up at resolve time, so renaming one here must be
            // matched wherever that name is requested.
            For<INotificationEventCallbackHandler>().Use<PatientNotificationEventCallbackHandler>().Named("PatientNotificationEventCallbackHandler");
            For<INotificationEventCallbackHandler>().Use<PatientPortalNotificationEventCallbackHandler>().Named("PatientPortalNotificationEventCallbackHandler");

            // Named senders are registered in addition to the scan's AddAllTypesOf, so the same
            // implementation can appear both in the collection and under its name.
            For<INotificationSender>().Use<CorporationNotificationSenderService>().Named("CorporationNotificationSenderService");
            For<INotificationSender>().Use<PersonNotificationSenderService>().Named("PersonNotificationSenderService");
            For<INotificationSendingProvider>().Use<ServerNotificationSendingService>().Named("ServerNotificationSendingService");

            For<IPersonNotificationSender>().Use<PersonNotificationEmailSender>().Named("PersonNotificationEmailSender");
            For<IPersonNotificationSender>().Use<PersonNotificationSmsMessageSender>().Named("PersonNotificationSmsMessageSender");

            For<cyviRix.FrameworkBO.Interfaces.ITextControlFactory>().Use<PrmServerTextControlFactory>();
            For<FrameworkBO.Server.Interfaces.DocumentGeneration.ICustomChartPrint>().Use<ServerCustomChartPrint>();

            For<FrameworkBO.Server.Interfaces.InteliChart.IIcSendMessageToPatientEndpointService>().Use<IcSendMessageToPatientService>();
            For<FrameworkBO.Server.Interfaces.InteliChart.IIcDeleteMessageEndpointService>().Use<IcDeleteMessageService>();
            For<FrameworkBO.Server.Interfaces.AiDocumentLinking.IAidlDocumentLinkingJobRunner>().Use<FrameworkBO.Server.AiDocumentLinking.UnlinkedDocuments.AidlUnlinkedDocumentJobRunner>();
            
            // Every cache resolved through the container is wrapped in PartitionedDralanoCache,
            // which is given the current user context for client affinity.
            For<IDralanoCache>().Use<DralanoCache>()
                .DecorateWith("Client Affinity Cache Decorator", (context, cache) => new PartitionedDralanoCache(cache, context.GetInstance<ICurrentUserContext>()));

            // One FoxitSingletonWithLogging instance is shared for the container's lifetime, so
            // its state is shared across all callers.
            ForConcreteType<cyviRix.FrameworkBO.PDFAttachment.FoxitSingletonWithLogging>().Configure.Singleton();
            For<IPdfUtilFactory>().Use<ServerFoxitServiceFactory>();
        }
    }
}
