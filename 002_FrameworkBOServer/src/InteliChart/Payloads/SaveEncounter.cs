/*
 * Maps out-of-date visit rows into SaveEncounterDto payload contexts for the InteliChart send
 * result. CreatePayloads loads the visit list through GetOutOfDateList and hands it to
 * MapAndAddPayloads. MapAndAddPayload builds the DTO and then normalises the encounter start and
 * end dates and the place-of-service ID, turning any value it cannot parse into null.
 * CreateAndAddPayloadFailure adds a rejected context with no payload. Both paths use VisitUid as
 * MessageObjectId and as a Visit transacted identifier.
 */
using FrameworkBO.Server.InteliChart.Extensions;
using FrameworkBO.Server.InteliChart.Infrastructure;
using FrameworkBO.Server.InteliChart.Interfaces;
using FrameworkBO.Server.InteliChart.Models;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.ServerLogging.Interfaces;
using cyviRix.FrameworkBO.Util.ServiceUtils;
using System;
using System.Linq;

namespace FrameworkBO.Server.InteliChart.Payloads
{
    public class SaveEncounter : PayloadsBaseWithLoopErrorHandling, IInteliChartPayloads, IServiceInstanceWithInstanceId
    {
        private readonly IVendorPracticeIdService _vendorPracticeIdService;

        public SaveEncounter(IAppServerDbContext dbContextProvider, IPayloadBaseService payloadBaseService, IInteliChartLogger logger, IVendorPracticeIdService vendorPracticeIdService, IInteliChartIcMessageLogger inteliChartIcMessageLogger)
            :base(dbContextProvider, payloadBaseService, logger, inteliChartIcMessageLogger)
        {
            _vendorPracticeIdService = vendorPracticeIdService;
        }

        /// <summary>
        /// To be used in **VERY** rare cases where we encounter a non-recoverable error 
        /// (such as deserialization errors while extracting domain objects from cached context payloads).
        /// </summary>
        public override void CreateAndAddPayloadFailure<T>(IcProcessorDto icProcessorDto, IcDeleteProcessorDto icDeleteProcessorDto, InteliChartSendResultDetails srd, T viewObject)
        {
            // viewObject must be a Visit_OutOfDate_DTO; with any other type the cast gives null
            // and reading VisitUid throws NullReferenceException.
            var visit = viewObject as Visit_OutOfDate_DTO;

            var payloadContext = new PayloadContext(icProcessorDto)
            {
                MessageObjectId = visit.VisitUid,
                DiagnosticMessage = "Exception creating save DTO",
                Payload = null
            };

            payloadContext.AddTransactedIdentifier(payloadContext.MessageName, "Visit", visit.VisitUid);
            // The rejection reason is the same fixed text already used as the diagnostic message.
            payloadContext.SetLocalRejected("Exception creating save DTO");

            srd.PayloadContexts.Add(payloadContext);
        }

        public override void MapAndAddPayload<T>(IcProcessorDto icProcessorDto, IcDeleteProcessorDto icDeleteProcessorDto, InteliChartSendResultDetails srd, T viewObject)
        {
            var visit = viewObject as Visit_OutOfDate_DTO;

            // EncounterStartDate and EncounterEndDate are copied raw here, but both branches below
            // always overwrite them, so these initializer values never reach the payload.
            var payloadDto = new SaveEncounterDto
            {
                VendorPersonId = visit.PersonUid.ToString(),
                VendorPracticeId = _vendorPracticeIdService.VendorPracticeId(),
                VendorProviderId = visit.ProviderUid.ToString(),
                VendorEncounterId = visit.VisitUid.ToString(),
                VendorLocationId = visit.ServiceSiteUid.ToString(),

                EncounterStartDate = visit.EncounterStartDate,
                EncounterEndDate = visit.EncounterEndDate,
                FreeTextAssessment = visit.FreeTextAssessment,
                FreeTextChiefComplaint = visit.FreeTextChiefComplaint,
                PrimaryDxCode = visit.PrimaryDxCode,
                PrimaryDxDescriptionFromClaim = visit.PrimaryDxDescriptionFromClaim,
                PlaceOfServiceName = visit.PlaceOfServiceName,
                EncounterType = visit.EncounterType,
                VendorModifyUserId = visit.VisitLastModifiedByUid.ToString(),
                VendorModifyDate = DateHelper.StandardFormat(visit.VisitLastModifiedDate)
            };

            // DateTime.TryParse uses the current culture; a parsable value is reformatted through
            // StandardFormatNoZeroTime, and null, empty or unparsable text becomes null.
            if (DateTime.TryParse(visit.EncounterStartDate, out DateTime encounterStartDate))
            {
                payloadDto.EncounterStartDate = StandardFormatNoZeroTime(encounterStartDate);
            }
            else
            {
                payloadDto.EncounterStartDate = null;
            }

            // The end date follows the same rule as the start date, so an open or malformed end
            // date is sent as null instead of failing the row.
            if (DateTime.TryParse(visit.EncounterEndDate, out DateTime encounterEndDate))
            {
                payloadDto.EncounterEndDate = StandardFormatNoZeroTime(encounterEndDate);
            }
            else
            {
                payloadDto.EncounterEndDate = null;
            }

            // A value such as "11" becomes 11; null, empty or non-numeric text such as "A1" leaves
            // PlaceOfServiceId null.
            if (!string.IsNullOrEmpty(visit.PlaceOfServiceId) && int.TryParse(visit.PlaceOfServiceId, out int placeOfServiceId))
            {
                payloadDto.PlaceOfServiceId = placeOfServiceId;
            }
            else
            {
                payloadDto.PlaceOfServiceId = null;
            }

            // The diagnostic text reads the reformatted start date, so an unparsable start date
            // shows as blank after "Encounter on".
            var payloadContext = new PayloadContext(icProcessorDto)
            {
                MessageObjectId = visit.VisitUid,
                DiagnosticMessage = $"Encounter on {payloadDto.EncounterStartDate}, {visit.PatientDM()},  Provider({visit.ProviderLastName}, {visit.ProviderFirstName}), VisitId({visit.VisitUid})",
                Payload = payloadDto
            };

            payloadContext.AddTransactedIdentifier(payloadContext.MessageName, "Visit", visit.VisitUid);
            srd.PayloadContexts.Add(payloadContext);
        }

        public override InteliChartSendResultDetails CreatePayloads(IcProcessorDto icProcessorDto)
        {
            var (visiList, srd) = GetOutOfDateList<Visit_OutOfDate_DTO>(icProcessorDto);

            // For a null or empty list, srd is returned unchanged and MapAndAddPayloads is not
            // called.
            if (visiList == null || visiList.Count == 0)
            {
                return srd;
            }

            MapAndAddPayloads(icProcessorDto, null, srd, visiList);

            return srd;
        }

        /// <summary>
        /// Returns null for null, DateTime.MinValue or DateTime.MaxValue, so these extremes are
        /// sent as missing and not as a formatted date; any other value goes to
        /// DateHelper.StandardFormatNoZeroTime with the fixed "12:34:56" argument.
        /// </summary>
        private static string StandardFormatNoZeroTime(DateTime? datetime)
        {
            if (datetime == null || datetime == DateTime.MinValue || datetime == DateTime.MaxValue)
            {
                return null;
            }

            return DateHelper.StandardFormatNoZeroTime(datetime.Value, "12:34:56");
        }
    }
}
