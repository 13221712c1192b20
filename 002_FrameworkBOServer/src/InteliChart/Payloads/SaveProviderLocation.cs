/*
 * Turns out-of-date links between providers and service sites into SaveProviderLocation payload
 * contexts and collects them in the send result. CreatePayloads fetches the list through the base
 * class and hands it to MapAndAddPayloads. MapAndAddPayload builds each context directly; unlike
 * the provider payload, it has no separate CreatePayload and no field checks, so every context it
 * maps is added unrejected. Every context, including the rejected one from
 * CreateAndAddPayloadFailure, is tagged with both the Provider and ListServiceSite identifiers.
 */
using FrameworkBO.Server.InteliChart.Infrastructure;
using FrameworkBO.Server.InteliChart.Interfaces;
using FrameworkBO.Server.InteliChart.Models;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.ServerLogging.Interfaces;
using cyviRix.FrameworkBO.Util.ServiceUtils;

namespace FrameworkBO.Server.InteliChart.Payloads
{
    /// <summary>
    /// Creates payloads of type SaveProviderLocation.
    /// </summary>
    public class SaveProviderLocation : PayloadsBaseWithLoopErrorHandling, IInteliChartPayloads, IServiceInstanceWithInstanceId
    {        
        public SaveProviderLocation(IAppServerDbContext dbContextProvider, IPayloadBaseService payloadBaseService, IInteliChartLogger logger, IInteliChartIcMessageLogger inteliChartIcMessageLogger)
            : base(dbContextProvider, payloadBaseService, logger, inteliChartIcMessageLogger) {}

        /// <summary>
        /// Builds a context with no payload for a link that could not be mapped, keyed by PersonUid
        /// and marked locally rejected. It carries the same two identifiers as a mapped context, so
        /// the failure traces back to both records.
        /// </summary>
        public override void CreateAndAddPayloadFailure<T>(IcProcessorDto icProcessorDto, IcDeleteProcessorDto icDeleteProcessorDto, InteliChartSendResultDetails srd, T viewObject)
        {
            var providerLocation = viewObject as Provider_ListServiceSite_OutOfDate_DTO;
            var payloadContext = new PayloadContext(icProcessorDto)
            {
                MessageObjectId = providerLocation.PersonUid,
                DiagnosticMessage = "Exception creating save DTO",
                Payload = null
            };
            
            payloadContext.AddTransactedIdentifier(payloadContext.MessageName, "Provider", providerLocation.PersonUid);
            payloadContext.AddTransactedIdentifier(payloadContext.MessageName, "ListServiceSite", providerLocation.ServiceSiteUid);
            payloadContext.SetLocalRejected("Exception creating save DTO");
            srd.PayloadContexts.Add(payloadContext);
        }

        public override void MapAndAddPayload<T>(IcProcessorDto icProcessorDto, IcDeleteProcessorDto icDeleteProcessorDto, InteliChartSendResultDetails srd, T viewObject)
        {
            var providerLocation = viewObject as Provider_ListServiceSite_OutOfDate_DTO;
            // Only three dates apply here: person, provider and service site. A change to any of
            // those records can show in VendorModifyDate.
            string lastModifyDate = DateHelper.MostRecentToStandardFormat(providerLocation.PersonLastModifiedDate, providerLocation.ProviderLastModifiedDate, providerLocation.ServiceSiteLastModifiedDate);

            // VendorUserId and VendorProviderId both take PersonUid's string, while
            // VendorLocationId comes from ServiceSiteUid; no names or NPI are sent for a location
            // link.
            var payload = new SaveProviderLocationDto
            {
                VendorLocationId = providerLocation.ServiceSiteUid.ToString(),
                VendorUserId = providerLocation.PersonUid.ToString(),
                VendorProviderId = providerLocation.PersonUid.ToString(),
                VendorModifyDate = lastModifyDate
            };

            var payloadContext = new PayloadContext(icProcessorDto)
            {
                MessageObjectId = providerLocation.PersonUid,
                DiagnosticMessage = CreateDiagnosticMessage(providerLocation),
                Payload = payload
            };

            // Both identifiers are added because the context stands for one provider paired with
            // one service site.
            payloadContext.AddTransactedIdentifier(payloadContext.MessageName, "Provider", providerLocation.PersonUid);
            payloadContext.AddTransactedIdentifier(payloadContext.MessageName, "ListServiceSite", providerLocation.ServiceSiteUid);

            srd.PayloadContexts.Add(payloadContext);
        }

        public override InteliChartSendResultDetails CreatePayloads(IcProcessorDto icProcessorDto)
        {
            var (outOfDateList, srd) = GetOutOfDateList<Provider_ListServiceSite_OutOfDate_DTO>(icProcessorDto);
            // A null or empty list returns the result details unchanged from GetOutOfDateList.
            if (outOfDateList == null || outOfDateList.Count == 0)
            {
                return srd;
            }

            MapAndAddPayloads(icProcessorDto, null, srd, outOfDateList);

            return srd;
        }

        /// <summary>
        /// Uses the external ids rather than the uids, producing text such as Provider(E7)
        /// LastName(B) FirstName(A) ServiceSiteId(S3) ServiceSiteName(Main).
        /// </summary>
        private static string CreateDiagnosticMessage(Provider_ListServiceSite_OutOfDate_DTO providerLocation)
        {
            return "Provider(" + providerLocation.ProviderExternalID + ") LastName(" + providerLocation.LastName + ") FirstName(" + providerLocation.FirstName + ") ServiceSiteId(" + providerLocation.ServiceSiteExternalID + ") ServiceSiteName(" + providerLocation.ServiceSiteName + ")";
        }
    }
}
