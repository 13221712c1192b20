/*
 * Registers the FrameworkBO assembly's services with StructureMap. A convention scan pairs
 * interfaces with implementations and collects plugin types, leaving out types that the client
 * registry claims and a few named types. Explicit registrations then add lifecycles, named
 * variants and an open-generic mapper. They also register an IHttpClientFactory taken from a
 * separate Microsoft DI container.
 */
using System;
using System.Net.Http;
using FrameworkBO.WebServices;
using cyviRix.FrameworkBO.BatchProcessHandlers.CombinedUDS.Interfaces;
using cyviRix.FrameworkBO.BatchProcessHandlers.CombinedUDS.Pipeline.Sequence;
using cyviRix.FrameworkBO.Financials;
using cyviRix.FrameworkBO.FND.Macros;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.Interfaces.FND.Macros;
using cyviRix.FrameworkBO.Interfaces.Persivia;
using cyviRix.FrameworkBO.Interfaces.Util.ServiceUtils;
using static cyviRix.FrameworkBO.Replication.ClientCacheManager;
using cyviRix.FrameworkBO.Services.Persivia.Configuration;
using cyviRix.FrameworkBO.Util.DependencyResolver;
using cyviRix.FrameworkBO.Util.RxFDB;
using cyviRix.FrameworkBO.Util.ServiceUtils;
using cyviRix.FrameworkBO.WebServices.RestClients.Interfaces;
using cyviRix.ApplicationServer.Images;
using cyviRix.Framework;
using cyviRix.FrameworkBO.Services.SendDocuments;
using cyviRix.FrameworkBO.Services.SendDocuments.Interfaces;
using FluentValidation;
using cyviRix.FrameworkBO.Mappers;
using StructureMap;
using StructureMap.Graph;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Http;
using System.Net.Http.Headers;
using Microsoft.Extensions.Http.Logging;
using AppService.Frameworks.Core.Mappers;
using cyviRix.FrameworkBO.BatchProcessHandlers.CombinedUDS.Creation.Steps;
using cyviRix.FrameworkBO.BatchProcessHandlers.CombinedUDS.Models;
using AppService.Core.Models.BatchProcess;
using cyviRix.FrameworkBO.HomeDashboard.Sorting.Handlers.Interfaces;
using cyviRix.FrameworkBO.InteliChart.Messages;
using cyviRix.FrameworkBO.Interfaces.Intelichart;
using BoldReports.Web;
using cyviRix.FrameworkBO.EventDrivenData.Interfaces;
using cyviRix.FrameworkBO.Interfaces.Util;
using cyviRix.FrameworkBO.InteliChart.Payloads;
using cyviRix.FrameworkBO.Util.HttpUtil;
using cyviRix.FrameworkBO.Interfaces.Util.HttpUtil;

namespace cyviRix.FrameworkBO
{
    /// <summary>
    /// Its assembly is also the one AutoMapperConfigureCommon loads mapping profiles from.
    /// </summary>
    public class FrameworkBORegistry : Registry 
    {
        public FrameworkBORegistry()
        {
            Scan(x =>
            {
                x.AssemblyContainingType<FrameworkBORegistry>();
                // Default conventions register each concrete type against the interface named like
                // it, such as IFoo to Foo.
                x.WithDefaultConventions();
                // Types that the client registry handles are skipped here, so this scan does not
                // register them as well.
                x.Exclude(ExcludeFromCommon);
                
                
                x.ExcludeType<CacheTable>();
                x.ExcludeType<CacheTableValues>();
                x.ExcludeType<PrmImageUtilities>();
                x.ExcludeType<PersistentServiceTaskFactory>();
                x.ExcludeType<StartupTaskFactory>();
                // Left out of the scan so its only registration is the singleton set up below.
                x.ExcludeType<RegistrationSvc>();
                x.ExcludeType<ProcessReimbursementRulesServer>();
                
                // AddAllTypesOf registers every implementation of these plugin types, so all of
                // them can be resolved together rather than just one default.
                x.AddAllTypesOf(typeof(IServiceInstanceCollectionWithStringId<>));
                x.AddAllTypesOf(typeof(IServiceInstanceCollectionWithEnumId<,>));
                x.AddAllTypesOf(typeof(IMacroAction));
                x.AddAllTypesOf(typeof(IStep<,>));
                x.AddAllTypesOf(typeof(ICombinedUdsReport));

                //REST
                x.AddAllTypesOf(typeof(IPersiviaCdsmRestRequest<,>));
                x.AddAllTypesOf(typeof(IPersiviaCdsmRestRequestErrorHandler<>));
                x.AddAllTypesOf(typeof(IPersiviaCareTrakService));
                x.AddAllTypesOf(typeof(IPersiviaCareTrakConfiguration));
                x.AddAllTypesOf(typeof(IPersiviaCareTrakRestRequest<,>));

                x.AddAllTypesOf(typeof(IValidator<>));
                x.AddAllTypesOf(typeof(cyviRix.FrameworkBO.HomeDashboard.Sorting.Handlers.Interfaces.IHdGetSortListHandler));
                x.AddAllTypesOf(typeof(cyviRix.FrameworkBO.HomeDashboard.Sorting.Handlers.Interfaces.IHdGetSortOrderHandler));
                x.AddAllTypesOf(typeof(cyviRix.FrameworkBO.EventDrivenData.Interfaces.IEDDDataChangeChecker<>));
                // Each concrete type closing these generic interfaces is registered for its closed
                // interface, e.g. a class implementing IIcMessageUpdate<X> serves requests for
                // IIcMessageUpdate<X>.
                x.ConnectImplementationsToTypesClosing(typeof(IIcHtmlGenerator<>));
                x.ConnectImplementationsToTypesClosing(typeof(IIcMessageUpdate<>));
                x.AddAllTypesOf(typeof(IForcePayloadResendAction));
                x.AddAllTypesOf(typeof(IIcMessageRoutingByTypeService));
            });
            
            
            
            
            For<IDrugScreeningService>().Use<RxFDBClass>();
            For<IRegistrationSvc>().Singleton().Use<RegistrationSvc>();

            // Any closed IAutoTypeMapper<A,B> resolves to AutoTypeMapper<A,B>; GetMissingMappers
            // skips this open registration and checks only closed ones.
            For(typeof(IAutoTypeMapper<,>)).Use(typeof(AutoTypeMapper<,>));


            // Three implementations share one plugin type, each reachable by its class name; in
            // StructureMap the last Use, SecureMessageAttachmentAction, becomes the unnamed
            // default.
            For<ISendDocumentAction>().Use<SendDocumentDirectMessageAction>().Named(nameof(SendDocumentDirectMessageAction));
            For<ISendDocumentAction>().Use<SendDocumentFaxAction>().Named(nameof(SendDocumentFaxAction));
            For<ISendDocumentAction>().Use<SecureMessageAttachmentAction>()
                                      .Named(nameof(SecureMessageAttachmentAction));


            For<IPipelineBuilder<BatchProcessDetailCreationPipelineCommand,CombinedUdsReportTypeEnums>>().Use<CreationPipelineBuilder>()
                                      .Named(nameof(CreationPipelineBuilder));

            // A separate Microsoft DI container is built only to obtain the framework's
            // IHttpClientFactory, whose instance is then handed to StructureMap.
            ServiceCollection services = new ServiceCollection();
            services.AddHttpClient();
            var serviceProvider = services.BuildServiceProvider();
            var clientFactory = serviceProvider.GetService<IHttpClientFactory>();

            // The existing factory object is registered as a singleton, so every consumer gets
            // that same instance.
            For<IHttpClientFactory>().Singleton().Use(clientFactory);
            For<IApHttpClientFactory>().Singleton().Use<ApHttpClientFactory>();



            For<ISlidingTokenBucketRateLimiterFactory>().Use<SlidingTokenBucketRateLimiterFactory>();
            // Singleton, so every consumer shares one limiter instance, while the factory above
            // gives each request its own.
            For<ISlidingWindowRateLimiter>().Singleton().Use<SlidingWindowRateLimiter>();
            For<cyviRix.FrameworkBO.Util.SMSServices.ISMSIntegrationPartnerRepository>().Use<cyviRix.FrameworkBO.Util.SMSServices.SMSIntegrationPartnerRepository>();
            For<cyviRix.FrameworkBO.Util.SMSServices.ISMSConfigurationService>().Use<cyviRix.FrameworkBO.Util.SMSServices.SMSConfigurationService>();
            For<cyviRix.FrameworkBO.Util.SMSServices.ISMSResponseService>().Use<cyviRix.FrameworkBO.Util.SMSServices.SMSResponseService>();
            For<cyviRix.FrameworkBO.Util.Notifications.Twilio.ISMSService>().Use<cyviRix.FrameworkBO.Util.Notifications.Twilio.SMSService>();
        }

        /// <summary>
        /// Returns true for types the client registry claims, which keeps them out of this scan.
        /// </summary>
        static bool ExcludeFromCommon(Type t)
        {
            return FrameworkBOClientRegistry.IsClientRegistryType(t);
        }
    }
}
