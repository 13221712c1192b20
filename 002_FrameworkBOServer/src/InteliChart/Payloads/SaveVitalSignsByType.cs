/*
 * Turns out-of-date vital sign observation rows into save-vital-signs payloads. CreatePayloads
 * builds its own Success result from the processor's sendable payload and takes a grouped list
 * from GetOutOfDateListGroupBy. It records the row count and passes the list to MapAndAddPayloads.
 * For each row, MapAndAddPayload opens a database object context. It asks the vital sign
 * observation service to load the readings for that VendorVitalSignsId, then builds the payload
 * and its context. Contexts are keyed by VendorPersonId, and the vital signs id is recorded as the
 * "ObservationOrder" transacted identifier. CreateAndAddPayloadFailure keeps the same keys for a
 * row that is rejected locally.
 */
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.ServerLogging.Interfaces;
using cyviRix.FrameworkBO.Util.ServiceUtils;
using FrameworkBO.Server.InteliChart.Interfaces;
using FrameworkBO.Server.InteliChart.Models;
using System;
using FrameworkBO.Server.InteliChart.Infrastructure;
using FrameworkBO.Server.InteliChart.Extensions;
using Neo;

namespace FrameworkBO.Server.InteliChart.Payloads
{
    public class SaveVitalSignsByType : PayloadsBaseWithLoopErrorHandling, IInteliChartPayloads, IServiceInstanceWithInstanceId
    {
        readonly IVendorPracticeIdService _vendorPracticeIdService;
        /// <summary>
        /// Loads the individual readings for one vital signs id through a caller-supplied object
        /// context.
        /// </summary>
        readonly IVitalSignObservationValues _vitalSignObservationValues;
        public SaveVitalSignsByType(IAppServerDbContext dbContextProvider,
            IPayloadBaseService payloadBaseService,
            IInteliChartLogger logger,
            IVitalSignObservationValues vitalSignObservationValues,
            IVendorPracticeIdService vendorPracticeIdService,
            IInteliChartIcMessageLogger inteliChartIcMessageLogger) :
            base(dbContextProvider, payloadBaseService, logger, inteliChartIcMessageLogger)
        {
            _vendorPracticeIdService = vendorPracticeIdService;
            _vitalSignObservationValues = vitalSignObservationValues;
        }

        /// <summary>
        /// viewObject must be an Observation_Order_Vital_Item_OutOfDate_DTO, or the `as` cast
        /// yields null and the member accesses below throw.
        /// </summary>
        public override void CreateAndAddPayloadFailure<T>(IcProcessorDto icProcessorDto, IcDeleteProcessorDto icDeleteProcessorDto, InteliChartSendResultDetails srd, T viewObject)
        {
            var item = viewObject as Observation_Order_Vital_Item_OutOfDate_DTO;
            // MessageObjectId is the patient, so several rows for one patient share it. The
            // transacted identifier below is what tells them apart.
            var payloadContext = new PayloadContext(icProcessorDto)
            {
                MessageObjectId = item.VendorPersonId,
                DiagnosticMessage = "Exception creating save DTO",
                Payload = null
            };
            payloadContext.AddTransactedIdentifier(payloadContext.MessageName,
                            "ObservationOrder",
                            item.VendorVitalSignsId);

            payloadContext.SetLocalRejected("Exception creating save DTO");
            srd.PayloadContexts.Add(payloadContext);
        }

        public override void MapAndAddPayload<T>(
            IcProcessorDto icProcessorDto, IcDeleteProcessorDto icDeleteProcessorDto, InteliChartSendResultDetails srd, T viewObject)
        {
            var item = viewObject as Observation_Order_Vital_Item_OutOfDate_DTO;
            // The object context is opened per row and disposed once the context is added. The
            // readings lookup needs it, so the payload has to be built inside this block.
            using (var objContext = _dbContextProvider.GetDefaultObjectContext(TraceLocationService.TraceLocation()))
            {
                var payload = new SaveVitalSignsByTypeDto()
                {
                    VendorVitalSignsId = item.VendorVitalSignsId.ToString(),
                    VendorPersonId = item.VendorPersonId.ToString(),
                    VendorPracticeId = _vendorPracticeIdService.VendorPracticeId(),
                    VendorEncounterId = item.VendorEncounterId.ToString(),
                    VendorModifyDate = DateHelper.StandardFormat(item.VendorModifyDate),
                    ReportedDate = DateHelper.StandardFormat(item.ReportedDate),
                    VitalSigns = _vitalSignObservationValues.SetVitalSignObservationValues(objContext, item.VendorVitalSignsId)
                };

                var payloadContext = new PayloadContext(icProcessorDto)
                {
                    MessageObjectId = item.VendorPersonId,
                    DiagnosticMessage = CreateDiagnosticMessage(item),
                    Payload = payload
                };
                payloadContext.AddTransactedIdentifier(payloadContext.MessageName,
                                            "ObservationOrder",
                                            item.VendorVitalSignsId);

                srd.PayloadContexts.Add(payloadContext);
            }

        }

        public override InteliChartSendResultDetails CreatePayloads(IcProcessorDto icProcessorDto)
        {
            // The result starts as Success with no contexts, which is what an empty run returns.
            var srd = new InteliChartSendResultDetails()
            {
                SendablePayload = icProcessorDto.SendablePayload,
                SendResult = SendResponseResultType.Success
            };

            // Unlike the device payload, this list is fetched without the processor dto.
            var outOfDateList = GetOutOfDateListGroupBy<Observation_Order_Vital_Item_OutOfDate_DTO>();

            if (outOfDateList == null || outOfDateList.Count == 0)
                return srd;
            // OutOfDateCount is set only after the empty check, so an empty run leaves it at its
            // default.
            srd.OutOfDateCount = outOfDateList.Count;
            MapAndAddPayloads(icProcessorDto, null, srd, outOfDateList);

            return srd;
        }

        /// <summary>
        /// The patient diagnostic text comes from the PatientDM extension on the row.
        /// </summary>
        private static string CreateDiagnosticMessage(Observation_Order_Vital_Item_OutOfDate_DTO vitalSignsByType)
        {
            return vitalSignsByType.PatientDM();
        }
    }
}
