/*
 * Builds practice-level save messages for providers from the inherited out-of-date query.
 * CreatePayloads passes the Provider_PracticeSettings_OutOfDate_DTO list to the inherited
 * MapAndAddPayloads. MapAndAddPayload fills a SavePracticeProviderDto without opening any database
 * context, and CreateAndAddPayloadFailure adds a locally rejected context with no payload. Each
 * context added is tagged with the message name, the kind "Provider" and the person uid.
 */
using FrameworkBO.Server.InteliChart.Models;
using FrameworkBO.Server.InteliChart.Infrastructure;
using FrameworkBO.Server.InteliChart.Interfaces;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.ServerLogging.Interfaces;

namespace FrameworkBO.Server.InteliChart.Payloads
{
    public class SavePracticeProvider
        : PayloadsBaseWithLoopErrorHandling, IInteliChartPayloads
    {
        /// <summary>
        /// Asked once per record for the VendorPracticeId placed on each provider payload.
        /// </summary>
        private readonly IVendorPracticeIdService _vendorPracticeIdService;

        public SavePracticeProvider(IAppServerDbContext dbContextProvider,
            IPayloadBaseService payloadBaseService,
            IInteliChartLogger logger,
            IVendorPracticeIdService vendorPracticeIdService,
            IInteliChartIcMessageLogger inteliChartIcMessageLogger)
            : base(dbContextProvider, payloadBaseService, logger, inteliChartIcMessageLogger)
        {
            _vendorPracticeIdService = vendorPracticeIdService;
        }

        /// <summary>
        /// The local is named patient but holds a provider row; its PersonUid keys the rejected
        /// context, and the fixed text becomes both the diagnostic and the rejection message.
        /// </summary>
        public override void CreateAndAddPayloadFailure<T>(
            IcProcessorDto icProcessorDto,
            IcDeleteProcessorDto icDeleteProcessorDto,
            InteliChartSendResultDetails srd,
            T viewObject)
        {
            Provider_PracticeSettings_OutOfDate_DTO patient = viewObject as Provider_PracticeSettings_OutOfDate_DTO;

            var payloadContext = new PayloadContext(icProcessorDto)
            {
                MessageObjectId = patient.PersonUid, // Save exception
                DiagnosticMessage = "Exception creating save DTO",
                Payload = null,
            };

            payloadContext.AddTransactedIdentifier(payloadContext.MessageName, "Provider", patient.PersonUid);
            payloadContext.SetLocalRejected("Exception creating save DTO");
            srd.PayloadContexts.Add(payloadContext);
        }

        public override void MapAndAddPayload<T>(
            IcProcessorDto icProcessorDto,
            IcDeleteProcessorDto icDeleteProcessorDto,
            InteliChartSendResultDetails srd,
            T viewObject)
        {
            var patient = viewObject as Provider_PracticeSettings_OutOfDate_DTO;
            // IsResident and IsDeleted are set to false for every provider. Only the DEA value,
            // the modify date from the person and provider timestamps, the person uid as vendor
            // provider id and the practice id vary per record.
            var payload = new SavePracticeProviderDto
            {
                DEA = patient.DEA,
                IsResident = false,
                IsDeleted = false,
                VendorModifyDate = DateHelper.MostRecentToStandardFormat(patient.PersonLastModifiedDate, patient.ProviderLastModifiedDate),
                VendorProviderId = patient.PersonUid.ToString(),
                VendorPracticeId = _vendorPracticeIdService.VendorPracticeId(),
            };

            var payloadContext = new PayloadContext(icProcessorDto)
            {
                MessageObjectId = patient.PersonUid,
                DiagnosticMessage = CreateDiagnosticMessage(patient),
                Payload = payload,
            };

            // The transacted identifier uses kind "Provider", matching the failure path, so both
            // outcomes for a record share one identifier.
            payloadContext.AddTransactedIdentifier(payloadContext.MessageName, "Provider", patient.PersonUid);
            srd.PayloadContexts.Add(payloadContext);
        }

        /// <summary>
        /// Returns srd without mapping when the query gives null or an empty list; the delete DTO
        /// passed on is null because no override here reads it.
        /// </summary>
        public override InteliChartSendResultDetails CreatePayloads(IcProcessorDto icProcessorDto)
        {
            (var providers, InteliChartSendResultDetails srd) = GetOutOfDateList<Provider_PracticeSettings_OutOfDate_DTO>(icProcessorDto);

            if (providers == null || 0 == providers.Count)
            {
                return srd;
            }

            MapAndAddPayloads(icProcessorDto, null, srd, providers);
            return srd;
        }

        /// <summary>
        /// Log text uses a provider-specific shape, e.g. ExternalID 77 gives "Provider(77)
        /// LastName(...) FirstName(...)", with empty brackets for null fields.
        /// </summary>
        private static string CreateDiagnosticMessage(Provider_PracticeSettings_OutOfDate_DTO provider)
        {
            return $"Provider({provider.ExternalID}) LastName({provider.LastName}) FirstName({provider.FirstName})";
        }
    }
}
