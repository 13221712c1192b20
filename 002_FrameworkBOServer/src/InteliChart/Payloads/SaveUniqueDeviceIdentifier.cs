/*
 * Turns out-of-date patient medical device history rows into device-identifier save payloads and
 * adds one payload context per row to the send result. CreatePayloads gets the rows and the result
 * holder from GetOutOfDateList, stops early when there are none, and otherwise passes the whole
 * list to the inherited MapAndAddPayloads. MapAndAddPayload and CreateAndAddPayloadFailure are the
 * two per-row overrides. One builds a context that carries a payload. The other builds a locally
 * rejected context with no payload. Both key the context by PatientMedicalDeviceHistoryUid and
 * record GroupingUid as the "PatientMedicalDeviceHistory" transacted identifier, so either outcome
 * points at the same entity.
 */
using System;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.ServerLogging.Interfaces;
using cyviRix.FrameworkBO.Util.ServiceUtils;
using FrameworkBO.Server.InteliChart.Interfaces;
using FrameworkBO.Server.InteliChart.Models;
using FrameworkBO.Server.InteliChart.Infrastructure;

namespace FrameworkBO.Server.InteliChart.Payloads
{
    public class SaveUniqueDeviceIdentifier : PayloadsBaseWithLoopErrorHandling, IInteliChartPayloads, IServiceInstanceWithInstanceId
    {
        /// <summary>
        /// Supplies VendorPracticeId and is called once for each mapped row, not cached here.
        /// </summary>
        readonly IVendorPracticeIdService _vendorPracticeIdService;
        public SaveUniqueDeviceIdentifier(IAppServerDbContext dbContextProvider,
            IPayloadBaseService payloadBaseService,
            IInteliChartLogger logger,
            IVendorPracticeIdService vendorPracticeIdService,
            IInteliChartIcMessageLogger inteliChartIcMessageLogger) :
            base(dbContextProvider, payloadBaseService, logger, inteliChartIcMessageLogger)
        {
            _vendorPracticeIdService = vendorPracticeIdService;
        }

        /// <summary>
        /// viewObject must be a PatientMedicalDeviceHistory_OutOfDate_DTO, because the `as` cast
        /// gives null for any other type and the first member access then throws.
        /// </summary>
        public override void CreateAndAddPayloadFailure<T>(IcProcessorDto icProcessorDto, IcDeleteProcessorDto icDeleteProcessorDto, InteliChartSendResultDetails srd, T viewObject)
        {
            var item = viewObject as PatientMedicalDeviceHistory_OutOfDate_DTO;
            var payloadContext = new PayloadContext(icProcessorDto)
            {
                MessageObjectId = item.PatientMedicalDeviceHistoryUid,
                DiagnosticMessage = "Exception creating save DTO",
                Payload = null
            };
            // GroupingUid is also the value sent as VendorUniqueDeviceIdentifier, so a rejected
            // row and a sent row carry the same transacted identifier.
            payloadContext.AddTransactedIdentifier(payloadContext.MessageName,
                            "PatientMedicalDeviceHistory",
                            item.GroupingUid);
            // The row stays in srd, marked rejected with this fixed text, instead of being
            // dropped.
            payloadContext.SetLocalRejected("Exception creating save DTO");
            srd.PayloadContexts.Add(payloadContext);
        }

        public override void MapAndAddPayload<T>(
            IcProcessorDto icProcessorDto, IcDeleteProcessorDto icDeleteProcessorDto, InteliChartSendResultDetails srd, T viewObject)
        {
            var item = viewObject as PatientMedicalDeviceHistory_OutOfDate_DTO;
            var payload = new SaveUniqueDeviceIdentifierDto
            {
                VendorUniqueDeviceIdentifier = item.GroupingUid.ToString(),
                SigningAuthority = item.SigningAuthority,
                VendorPersonId = item.VendorPersonId.ToString(),
                VendorPracticeId = _vendorPracticeIdService.VendorPracticeId(),
                VendorProviderId = item.VendorProviderId != null && item.VendorProviderId != Guid.Empty ? item.VendorProviderId.ToString() : null,
                VendorEncounterProcedureId = item.VendorEncounterProcedureId != null && item.VendorEncounterProcedureId != Guid.Empty ? item.VendorEncounterProcedureId.ToString() : null,
                Description = item.Description,
                DeviceCode = item.DeviceCode == null ? null : new SystemCodeDto { Name = item.DeviceCode, CodeSystemType = CodeSystemType.FDA },
                ScopingEntity = item.ScopingEntity,
                VendorModifyDate = DateHelper.StandardFormat(item.VendorModifyDate),
                Inactive = item.Inactive
            };

            // The diagnostic names the device, the patient and the history uid, so a logged
            // context can be traced back to the source row.
            var payloadContext = new PayloadContext(icProcessorDto)
            {
                MessageObjectId = item.PatientMedicalDeviceHistoryUid,
                DiagnosticMessage = CreateDiagnosticMessage(item),
                Payload = payload
            };
            payloadContext.AddTransactedIdentifier(payloadContext.MessageName,
                                        "PatientMedicalDeviceHistory",
                                        item.GroupingUid);
            srd.PayloadContexts.Add(payloadContext);
        }

        /// <summary>
        /// Returns srd unchanged when GetOutOfDateList yields a null or empty list. Otherwise every
        /// row goes to MapAndAddPayloads in one call.
        /// </summary>
        public override InteliChartSendResultDetails CreatePayloads(IcProcessorDto icProcessorDto)
        {
            var (outOfDateList, srd) = this.GetOutOfDateList<PatientMedicalDeviceHistory_OutOfDate_DTO>(icProcessorDto);

            if (outOfDateList == null || outOfDateList.Count == 0)
                return srd;

            MapAndAddPayloads(icProcessorDto, null, srd, outOfDateList);

            return srd;
        }

        /// <summary>
        /// This is a verbatim interpolated string, so its line breaks and leading spaces become
        /// part of the message text.
        /// </summary>
        private static string CreateDiagnosticMessage(PatientMedicalDeviceHistory_OutOfDate_DTO medicalDevice)
        {
            return $@"{medicalDevice.Description} installed in Patient(Id:{medicalDevice.VendorPersonId},
                    Name:{medicalDevice.PatientLastName}, {medicalDevice.PatientFirstName}),
                    PatientMedicalDeviceHistoryUid({medicalDevice.PatientMedicalDeviceHistoryUid}) ";
        }
    }
}
