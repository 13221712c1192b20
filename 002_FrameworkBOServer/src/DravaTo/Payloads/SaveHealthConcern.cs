/*
 * Turns out-of-date health concern history rows into save payloads for the InteliChart send.
 * CreatePayloads asks the base class for the out-of-date rows and the send-result details object.
 * It returns that object early when there are no rows, and otherwise hands the rows to the
 * inherited MapAndAddPayloads. MapAndAddPayload builds a SaveHealthConcernDto for a row and
 * appends a PayloadContext to srd.PayloadContexts. CreateAndAddPayloadFailure appends a locally
 * rejected context with no payload. Both methods key the context the same way, so a mapped row and
 * a rejected row carry the same identifiers.
 */
using FrameworkBO.Server.InteliChart.Extensions;
using FrameworkBO.Server.InteliChart.Infrastructure;
using FrameworkBO.Server.InteliChart.Interfaces;
using FrameworkBO.Server.InteliChart.Models;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.ServerLogging.Interfaces;
using cyviRix.FrameworkBO.Util.ServiceUtils;
using System;

namespace FrameworkBO.Server.InteliChart.Payloads
{
    public class SaveHealthConcern : PayloadsBaseWithLoopErrorHandling, IInteliChartPayloads, IServiceInstanceWithInstanceId
    {
        /// <summary>
        /// Supplies the practice id stamped on each payload; it is asked again for every mapped
        /// row.
        /// </summary>
        private readonly IVendorPracticeIdService _vendorPracticeIdService;

        public SaveHealthConcern(
            IAppServerDbContext dbContextProvider,
            IPayloadBaseService payloadBaseService,
            IInteliChartLogger logger,
            IVendorPracticeIdService vendorPracticeIdService,
            IInteliChartIcMessageLogger dravaToIcMessageLogger)
            : base(dbContextProvider, payloadBaseService, logger, dravaToIcMessageLogger)
        {
            _vendorPracticeIdService = vendorPracticeIdService;
        }

        public override void CreateAndAddPayloadFailure<T>(IcProcessorDto icProcessorDto, IcDeleteProcessorDto icDeleteProcessorDto, InteliChartSendResultDetails srd, T viewObject)
        {
            // `as` yields null for any other type, so this method depends on being handed
            // HealthConcern_OutOfDate_DTO rows.
            var item = viewObject as HealthConcern_OutOfDate_DTO;

            // The object id is the history row uid, as on the mapping path, so the rejection
            // points at the same row; the payload stays null.
            var payloadContext = new PayloadContext(icProcessorDto)
            {
                MessageObjectId = item.PatientCP_HealthConcernHistoryUid,
                DiagnosticMessage = "Exception creating save DTO",
                Payload = null
            };
            // The transacted identifier uses GroupingUid rather than the history uid, matching the
            // mapping path.
            payloadContext.AddTransactedIdentifier(
                payloadContext.MessageName,
                "PatientCP_HealthConcernHistory",
                item.GroupingUid);
            // Marks the context rejected before anything is sent, using the same text as its
            // diagnostic message.
            payloadContext.SetLocalRejected("Exception creating save DTO");

            srd.PayloadContexts.Add(payloadContext);
        }

        public override void MapAndAddPayload<T>(
            IcProcessorDto icProcessorDto, 
            IcDeleteProcessorDto icDeleteProcessorDto, 
            InteliChartSendResultDetails srd, 
            T viewObject)
        {
            var veiwObject = viewObject as HealthConcern_OutOfDate_DTO;
            // Optional Guid fields go out as null when missing or Guid.Empty; for example, a
            // VendorEncounterId of Guid.Empty gives a null VendorEncounterId rather than an
            // all-zero Guid string. GroupingUid becomes VendorHealthConcernId, so history rows
            // sharing a grouping map to the same vendor id.
            var healthConcern = new SaveHealthConcernDto
            {
                VendorHealthConcernId = veiwObject.GroupingUid.ToString(),
                VendorPersonId = veiwObject.PersonUid.ToString(),
                VendorPracticeId = _vendorPracticeIdService.VendorPracticeId(),
                VendorProviderId = veiwObject.VendorProviderId == null || veiwObject.VendorProviderId == Guid.Empty ? default : veiwObject.VendorProviderId.ToString(),
                VendorEncounterId = veiwObject.VendorEncounterId == null || veiwObject.VendorEncounterId == Guid.Empty ? default : veiwObject.VendorEncounterId.ToString(),
                Description = veiwObject.Description,
                ReportedDate = DateHelper.StandardFormat(veiwObject.ReportedDate),
                ConcernType = veiwObject.ConcernType,
                VendorEntityId = veiwObject.VendorEntityId == null || veiwObject.VendorEntityId == Guid.Empty ? default : veiwObject.VendorEntityId.ToString(),
                VendorModifyDate = DateHelper.StandardFormat(veiwObject.HealthConcernLastModifiedDateTime)
            };
            // MessageObjectId is the history row, while the transacted identifier below is the
            // grouping; keep the two distinct when changing either key.
            var payloadContext = new PayloadContext(icProcessorDto)
            {
                MessageObjectId = veiwObject.PatientCP_HealthConcernHistoryUid,
                DiagnosticMessage = CreateDiagnosticMessage(veiwObject),
                Payload = healthConcern
            };
            payloadContext.AddTransactedIdentifier(
                payloadContext.MessageName,
                "PatientCP_HealthConcernHistory", 
                veiwObject.GroupingUid);

            srd.PayloadContexts.Add(payloadContext);
        }

        public override InteliChartSendResultDetails CreatePayloads(IcProcessorDto icProcessorDto)
        {
            // A null or empty list ends the call early, returning srd as the base produced it with
            // no contexts added by this class.
            var (healthConcerns, srd) = GetOutOfDateList<HealthConcern_OutOfDate_DTO>(icProcessorDto);
            if (healthConcerns == null || healthConcerns.Count == 0)
                return srd;

            // Saves use no delete processor, so null is passed through.
            MapAndAddPayloads(icProcessorDto, null, srd, healthConcerns);

            return srd;
        }

        /// <summary>
        /// Builds the readable text stored on the context: the PatientDM text, then the description
        /// and the raw ReportedDate rather than the formatted one.
        /// </summary>
        private static string CreateDiagnosticMessage(HealthConcern_OutOfDate_DTO healthConcern)
        {
            return
                $"{healthConcern.PatientDM()}), " +
                $"HealthConcern({healthConcern.Description}, " +
                $"Reported On: {healthConcern.ReportedDate})";
        }
    }
}
