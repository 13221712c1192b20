/*
 * Turns out-of-date provider records into SaveProvider payload contexts and collects them in the
 * send result. CreatePayloads fetches the out-of-date list through the base class and hands it to
 * MapAndAddPayloads. MapAndAddPayload passes each record to CreatePayload, which builds the
 * outbound DTO, tags the context with the Provider identifier and marks it locally rejected when a
 * name is blank. CreateAndAddPayloadFailure adds a rejected context that carries no payload.
 */
using FrameworkBO.Server.InteliChart.Infrastructure;
using FrameworkBO.Server.InteliChart.Interfaces;
using FrameworkBO.Server.InteliChart.Models;
using cyviRix.Framework.Exceptions;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.ServerLogging.Interfaces;
using cyviRix.FrameworkBO.Util.ServiceUtils;

namespace FrameworkBO.Server.InteliChart.Payloads
{
    /// <summary>
    /// Creates payloads of type SaveProvider.
    /// </summary>
    public class SaveProvider : PayloadsBaseWithLoopErrorHandling, IInteliChartPayloads, IServiceInstanceWithInstanceId
    {        
        public SaveProvider(IAppServerDbContext dbContextProvider, IPayloadBaseService payloadBaseService, IInteliChartLogger logger, IInteliChartIcMessageLogger inteliChartIcMessageLogger)
            : base(dbContextProvider, payloadBaseService, logger, inteliChartIcMessageLogger) {}

        /// <summary>
        /// Builds a context for a record that could not be turned into a payload. It keeps the
        /// PersonUid and the Provider identifier so the record can still be traced, but its Payload
        /// is null and it is marked locally rejected before being added.
        /// </summary>
        public override void CreateAndAddPayloadFailure<T>(IcProcessorDto icProcessorDto, IcDeleteProcessorDto icDeleteProcessorDto, InteliChartSendResultDetails srd, T viewObject)
        {
            var provider = viewObject as Provider_OutOfDate_DTO;
            var payloadContext = new PayloadContext(icProcessorDto)
            {
                MessageObjectId = provider.PersonUid,
                DiagnosticMessage = "Exception creating save DTO",
                Payload = null
            };
            
            payloadContext.AddTransactedIdentifier(payloadContext.MessageName, "Provider", provider.PersonUid);
            payloadContext.SetLocalRejected("Exception creating save DTO");
            srd.PayloadContexts.Add(payloadContext);
        }

        /// <summary>
        /// If the cast yields null, CreatePayload throws DeveloperException, so a view object of
        /// the wrong type surfaces as an error instead of producing an empty context.
        /// </summary>
        public override void MapAndAddPayload<T>(IcProcessorDto icProcessorDto, IcDeleteProcessorDto icDeleteProcessorDto, InteliChartSendResultDetails srd, T viewObject)
        {
            var provider = viewObject as Provider_OutOfDate_DTO;
            srd.PayloadContexts.Add(CreatePayload(provider, icProcessorDto));
        }

        public override InteliChartSendResultDetails CreatePayloads(IcProcessorDto icProcessorDto)
        {
            var (outOfDateList, srd) = GetOutOfDateList<Provider_OutOfDate_DTO>(icProcessorDto);
            // A null or empty list returns the result details as GetOutOfDateList built them, with
            // no contexts added.
            if (outOfDateList == null || outOfDateList.Count == 0)
            {
                return srd;
            }

            MapAndAddPayloads(icProcessorDto, null, srd, outOfDateList);

            return srd;
        }

        public PayloadContext CreatePayload(object DTO, IcProcessorDto icProcessorDto)
        {
            var provider = DTO as Provider_OutOfDate_DTO;
            if (provider == null)
            {
                throw new DeveloperException(GetType().Name + ".CreatePayload only works with Provider_OutOfDate_DTO parameters.");
            }

            // All four last-modified dates are passed, so a change to the person, provider,
            // UserPrm or claim-format record can show in the single VendorModifyDate string.
            string lastModifyDate = DateHelper.MostRecentToStandardFormat(provider.PersonLastModifiedDate, provider.ProviderLastModifiedDate, provider.UserPrmLastModfiedDate, provider.ClaimFormatLastModifiedDate);

            // VendorProviderId and VendorUserId carry the same PersonUid string.
            var payload = new SaveProviderDto
            {
                FirstName = provider.FirstName,
                LastName = provider.LastName,
                NPI = provider.NPI,
                VendorProviderId = provider.PersonUid.ToString(),
                VendorUserId = provider.PersonUid.ToString(),
                VendorModifyDate = lastModifyDate
            };

            var payloadContext = new PayloadContext(icProcessorDto)
            {
                MessageObjectId = provider.PersonUid,
                DiagnosticMessage = CreateDiagnosticMessage(provider),
                Payload = payload
            };

            // The two name checks run independently and neither ends the method. A rejected
            // context still keeps its payload, gets its identifier and is returned for the caller
            // to add.
            if(string.IsNullOrWhiteSpace(payload.FirstName))
            {
                payloadContext.SetLocalRejected(payloadContext.MessageName + ": missing first name.");
            }

            if(string.IsNullOrWhiteSpace(payload.LastName))
            {
                payloadContext.SetLocalRejected(payloadContext.MessageName + ": missing last name.");
            }

            payloadContext.AddTransactedIdentifier(payloadContext.MessageName, "Provider", provider.PersonUid);         
            return payloadContext;
        }

        /// <summary>
        /// Produces text such as Provider(E7) LastName(B) FirstName(A); a null name shows as empty
        /// parentheses.
        /// </summary>
        private static string CreateDiagnosticMessage(Provider_OutOfDate_DTO provider)
        {
            return "Provider(" + provider.ExternalID + ") LastName(" + provider.LastName + ") FirstName(" + provider.FirstName + ")";
        }
    }
}
