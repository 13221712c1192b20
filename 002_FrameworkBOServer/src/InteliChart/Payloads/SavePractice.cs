/*
 * Turns out-of-date practice settings records into save-practice payloads and collects them on one
 * send result. CreatePayloads gets the out-of-date list and result details from the base class and
 * passes the list to the base MapAndAddPayloads. The two overrides here each add a payload context
 * keyed by the record's UID and tagged as a transacted "PracticeSettings" identifier.
 * MapAndAddPayload builds a payload from the record, and CreateAndAddPayloadFailure adds a locally
 * rejected context that carries no payload.
 */
using FrameworkBO.Server.InteliChart.Infrastructure;
using FrameworkBO.Server.InteliChart.Interfaces;
using FrameworkBO.Server.InteliChart.Models;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.ServerLogging.Interfaces;

namespace FrameworkBO.Server.InteliChart.Payloads
{
    public class SavePractice : PayloadsBaseWithLoopErrorHandling, IInteliChartPayloads
    {
        public SavePractice(
            IAppServerDbContext dbContextProvider,
            IPayloadBaseService payloadBaseService,
            IInteliChartLogger logger,
            IInteliChartIcMessageLogger inteliChartIcMessageLogger) : base(dbContextProvider, payloadBaseService, logger, inteliChartIcMessageLogger)
        {
        }

        public override void CreateAndAddPayloadFailure<T>(
            IcProcessorDto icProcessorDto,
            IcDeleteProcessorDto icDeleteProcessorDto,
            InteliChartSendResultDetails srd,
            T viewObject)
        {
            var dto = viewObject as PracticeSettings_OutOfDate_DTO;

            // The payload stays null and the context is marked locally rejected, so the failed
            // record is still reported under its UID.
            var payloadContext = new PayloadContext(icProcessorDto) { MessageObjectId = dto.PracticeSettingsUid, DiagnosticMessage = "Exception creating save DTO", Payload = null };
            payloadContext.AddTransactedIdentifier(payloadContext.MessageName, "PracticeSettings", dto.PracticeSettingsUid);
            payloadContext.SetLocalRejected("Exception creating save DTO");

            srd.PayloadContexts.Add(payloadContext);
        }

        public override void MapAndAddPayload<T>(
            IcProcessorDto icProcessorDto,
            IcDeleteProcessorDto icDeleteProcessorDto,
            InteliChartSendResultDetails srd,
            T viewObject)
        {
            var dto = viewObject as PracticeSettings_OutOfDate_DTO;

            var savePracticeDto = new SavePracticeDto
            {
                Name = dto.Name,
                BusinessAddress = AddressCreator.CreateAddress(dto.Address, dto.Email, dto.Phone, null),
                VendorPracticeId = dto.PracticeSettingsUid.ToString(),
                VendorModifyDate = DateHelper.StandardFormat(dto.LastModifiedDate)
            };

            var payloadContext = new PayloadContext(icProcessorDto)
            {
                MessageObjectId = dto.PracticeSettingsUid,
                DiagnosticMessage = CreateDiagnosticMessage(dto),
                Payload = savePracticeDto
            };

            payloadContext.AddTransactedIdentifier(payloadContext.MessageName, "PracticeSettings", dto.PracticeSettingsUid);

            // A blank or whitespace-only name does not drop the record: the context is still added
            // but marked locally rejected with the message name prefixed.
            if (string.IsNullOrWhiteSpace(savePracticeDto.Name))
            {
                payloadContext.SetLocalRejected(payloadContext.MessageName + ": Missing Name");
            }

            srd.PayloadContexts.Add(payloadContext);
        }


        public override InteliChartSendResultDetails CreatePayloads(IcProcessorDto icProcessorDto)
        {
            var (practiceList, srd) = GetOutOfDateList<PracticeSettings_OutOfDate_DTO>(icProcessorDto);

            // A null or empty list returns the result details without adding any payload contexts.
            if (practiceList == null || practiceList.Count == 0)
                return srd;

            MapAndAddPayloads(icProcessorDto, 
                                 null,
                                 srd,
                                 practiceList);
            
            return srd;
        }


        private static string CreateDiagnosticMessage(
            PracticeSettings_OutOfDate_DTO practice)
        {
            // A name of "Main" gives "Practice(Main)", and a null name gives "Practice()" because
            // string concatenation treats null as empty.
            return "Practice(" + practice.Name + ")";
        }
    }
}
