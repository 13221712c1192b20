/*
 * Configures the StructureMap container for the business layer. The constructor runs two assembly
 * scans and then explicit bindings. The scans bind interfaces to their same-named classes and
 * collect the implementations of the listed plugin interfaces. The explicit For/Use calls fix the
 * implementations for drug screening, email and notification services. Where a plugin type gets
 * several Use calls, as the notification senders and event callback handlers do, each call adds a
 * named instance and the last becomes the default, so consumers reach the others by name or as a
 * collection.
 */
using cyviRix.Framework.Context;
using cyviRix.Framework.Interfaces;
using cyviRix.FrameworkBO.BatchProcessHandlers.PatientMarketing;
using cyviRix.FrameworkBO.BatchProcessHandlers.Statements;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.Services.Email.Interfaces;
using cyviRix.FrameworkBO.Services.Email.Providers.SendGrid;
using cyviRix.FrameworkBO.Services.Notifications.CorporationNotification;
using cyviRix.FrameworkBO.Services.Notifications.CorporationNotification.Interfaces;
using cyviRix.FrameworkBO.Services.Notifications.Interfaces;
using cyviRix.FrameworkBO.Services.Notifications.NotificationDocumentGeneration.Interfaces;
using cyviRix.FrameworkBO.Services.Notifications.NotificationEvents.ApplicationEvents;
using cyviRix.FrameworkBO.Services.Notifications.NotificationEvents.Interfaces;
using cyviRix.FrameworkBO.Services.Notifications.PersonNotification;
using cyviRix.FrameworkBO.Services.Notifications.PersonNotification.Interfaces;
using cyviRix.FrameworkBO.Services.Partner.Statements.Interfaces;
using cyviRix.FrameworkBO.Util.RxFDB;
using cyviRix.FrameworkBO.Util.ServiceUtils;
using cyviRix.FrameworkBO.Interfaces.Util.ServiceUtils; // IServiceInstanceCollectionWithStringId<>: the built copy (the one in Util.ServiceUtils is out for good)
using StructureMap;
using StructureMap.Configuration.DSL;
using StructureMap.Graph;
using INotificationEventCallbackHandler = cyviRix.FrameworkBO.Services.Notifications.Interfaces.INotificationEventCallbackHandler;
using NullNotificationEventCallbackHandler = cyviRix.FrameworkBO.Services.Notifications.NullNotificationEventCallbackHandler;
using CorporationNotificationSenderService = FrameworkBO.Server.Notifications.CorporationNotification.CorporationNotificationSenderService;

namespace FrameworkBO
{
    public class FrameworkBORegistry : Registry
    {
        /// <summary>
        /// All registration happens in this constructor, so creating the registry only records
        /// rules that the container applies once it is configured with this instance.
        /// </summary>
        public FrameworkBORegistry()
        {
            Scan(x =>
            {
                // Both the interface assembly and the implementation assembly are scanned so the
                // default convention can pair an interface in one with its class in the other.
                x.AssemblyContainingType<IServerRuntimeContextRepository>();
                x.AssemblyContainingType<ServerRuntimeContextRepository>();
                // The calling assembly is whichever assembly invokes this constructor, so the
                // types it adds depend on where the registry is created.
                x.TheCallingAssembly();
                // The default convention maps an interface named IName to a concrete class named
                // Name, for example IServerRuntimeContextRepository to
                // ServerRuntimeContextRepository.
                x.WithDefaultConventions();
            });

            Scan(x =>
            {
                x.AssemblyContainingType<IMobileUtil>();

                x.TheCallingAssembly();
                x.WithDefaultConventions();
                // AddAllTypesOf registers each concrete implementation the scan finds, so
                // consumers can take all senders or handlers as a collection rather than one
                // default.
                x.AddAllTypesOf<IPatientMarketingMessageSender>();
                x.AddAllTypesOf<IPersonNotificationSender>();
                x.AddAllTypesOf<ICorporationNotificationSender>();
                x.AddAllTypesOf<INotificationDocumentGeneratorService>();
                x.AddAllTypesOf<IAllowedEmailAddressForPersonLookupBySendGroup>();
                x.AddAllTypesOf<IAllowedEmailAddressForCorporationLookupBySendGroup>();
                x.AddAllTypesOf<IAllowedEmailAddressForCorporationLookupBySendGroup>();
                x.AddAllTypesOf<INotificationGlobalEventCallbackHandler>();
                x.AddAllTypesOf<IOutboundNotificationSenderService>();
                x.AddAllTypesOf<IPartnerStatementAction>();
                // Passing an open generic type registers each class that implements a closed form
                // of it, for any type arguments.
                x.AddAllTypesOf(typeof(IServiceInstanceCollectionWithStringId<>));
                x.AddAllTypesOf(typeof(IServiceInstanceCollectionWithEnumId<,>));

            });
            
            // Config for Drug Screening
            For<IDrugScreeningService>().Use<RxFDBClass>();
            
            // Config for Email Service
            For<IIEmailProviderActivationService>().Use<SendGridEmailActivationService>();
            // The email interfaces are each bound to a SendGrid class, so changing the provider
            // means changing the activation, sending and suppression bindings together.
            For<IEmailProviderService>().Use<SendGridEmailService>();
            For<IEmailProviderSuppressionService>().Use<SendGridSuppressionService>();

            //Patient Marketing
            For<INotificationSender>().Use<PersonNotificationSenderService>()
                .Named("PersonNotificationSenderService");
                
            //Director Marketing
            For<INotificationSender>().Use<CorporationNotificationSenderService>()
                .Named("CorporationNotificationSenderService");
            
            // System Event Notification
            // Statements
            For<INotificationEventCallbackHandler>()
                .Use<StatementsNotificationEventCallbackHandler>()
                .Named("StatementsNotificationEventCallbackHandler");
            
            //Patient Marketing
            For<INotificationEventCallbackHandler>()
                .Use<PatientMarketingNotificationEventCallbackHandler>()
                .Named("PatientMarketingNotificationEventCallbackHandler");
                
            // All Application Events
            For<INotificationEventCallbackHandler>()
                .Use<NullNotificationEventCallbackHandler>()
                .Named("NullNotificationEventCallbackHandler");
            
        }
    }
}
