/*
 * Builds the save payloads that carry out-of-date pathology results to the portal. CreatePayloads
 * fetches the pending records and passes them to the base class loop. That loop calls
 * MapAndAddPayload for each record, and calls CreateAndAddPayloadFailure instead when mapping
 * throws. Both methods add one PayloadContext to the shared send result details. Both also record
 * the record's VendorPathologyResultId as an "ObservationValue" transacted identifier, so a failed
 * record can be traced the same way as a mapped one.
 */
using System;
using FrameworkBO.Server.InteliChart.Infrastructure;
using FrameworkBO.Server.InteliChart.Interfaces;
using FrameworkBO.Server.InteliChart.Models;
using FrameworkBO.Server.InteliChart.Models.OutOfDate.BootstrapClinicalData;
using FrameworkBO.Server.InteliChart.Models.WebApi.BootstrapClinicalData;
using cyviRix.Framework.Context;
using cyviRix.Framework.Interfaces;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.ServerLogging.Interfaces;
using cyviRix.FrameworkBO.Util;
using cyviRix.FrameworkBO.Util.ServiceUtils;
using Neo.Core;

namespace FrameworkBO.Server.InteliChart.Payloads.BootstrapClinicalData
{
    public class SavePathologyResult : PayloadsBaseWithLoopErrorHandling, IInteliChartPayloads, IServiceInstanceWithInstanceId
    {
        private readonly IVendorPracticeIdService _vendorPracticeIdService;

        public SavePathologyResult(IAppServerDbContext dbContextProvider,
            IPayloadBaseService payloadBaseService, IInteliChartLogger logger, IVendorPracticeIdService vendorPracticeIdService, IInteliChartIcMessageLogger inteliChartIcMessageLogger) : base(dbContextProvider,
                payloadBaseService, logger, inteliChartIcMessageLogger)
        {
            _vendorPracticeIdService = vendorPracticeIdService;
        }

        public override void CreateAndAddPayloadFailure<T>(IcProcessorDto icProcessorDto, IcDeleteProcessorDto icDeleteProcessorDto,
            InteliChartSendResultDetails srd, T viewObject)
        {
            // This runs from the base class exception handler, which discards any exception thrown
            // here. If the cast yields null, the property read below throws, and the handler still
            // goes on to log the original mapping error.
            var pathologyResult = viewObject as PathologyResult_OutOfDate_DTO;
            var failureContext = new PayloadContext(icProcessorDto)
            {
                MessageObjectId = pathologyResult.VendorPathologyResultId,
                DiagnosticMessage = "Exception creating save DTO",
                Payload = null
            };
            // The identifier is recorded even though Payload is null, so the rejected record stays
            // linked to its source row.
            failureContext.AddTransactedIdentifier(failureContext.MessageName, "ObservationValue",
                pathologyResult.VendorPathologyResultId);
            failureContext.SetLocalRejected("Exception creating save DTO");
            srd.PayloadContexts.Add(failureContext);
        }

        public override void MapAndAddPayload<T>(IcProcessorDto icProcessorDto, IcDeleteProcessorDto icDeleteProcessorDto,
            InteliChartSendResultDetails srd, T viewObject)
        {
            var pathologyResult = viewObject as PathologyResult_OutOfDate_DTO;
            // The practice id comes from the injected service, not from the record. The test code
            // is always labelled CPT4, whatever its source. ResultFlags is reduced to "N" or "A":
            // null, exactly "N", or any value that contains a space gives "N", and anything else
            // gives "A". For example, "H" becomes "A", "H " becomes "N" because of its space, and
            // an empty string becomes "A".
            var pathologyResultDto = new SavePathologyResultDto
            {
                VendorPersonId = pathologyResult.VendorPersonId,
                VendorPracticeId = _vendorPracticeIdService.VendorPracticeId(),
                VendorPathologyResultId = pathologyResult.VendorPathologyResultId,
                VendorOrderingProviderId = pathologyResult.VendorOrderingProviderId,
                VendorEncounterId = pathologyResult.VendorEncounterId,
                VendorModifyDate = DateHelper.StandardFormatNoMillis(pathologyResult.VendorModifyDate),
                TestCode = new SystemCodeDto
                {
                    Name = pathologyResult.TestCode,
                    CodeSystemType = CodeSystemType.CPT4
                },
                TestDescription = pathologyResult.TestDescription,
                ObservationDate = DateHelper.StandardFormatNoMillis(pathologyResult.ObservationDate),
                ResultNarrative = pathologyResult.ResultNarrative,
                ResultFlags = pathologyResult.ResultFlags == null ||
                            pathologyResult.ResultFlags.Contains(" ") ||
                            pathologyResult.ResultFlags == "N"
                    ? "N"
                    : "A",
                VendorLaboratoryId = pathologyResult.VendorLaboratoryId.ToString()
            };
            // The diagnostic text is built from the mapped DTO rather than the source record. The
            // base loop later appends a payload counter to it.
            var payloadContext = new PayloadContext(icProcessorDto)
            {
                MessageObjectId = pathologyResult.VendorPathologyResultId,
                DiagnosticMessage = CreateDiagnosticMessage(pathologyResultDto),
                Payload = pathologyResultDto
            };
            payloadContext.AddTransactedIdentifier(payloadContext.MessageName, "ObservationValue", pathologyResult.VendorPathologyResultId);
            srd.PayloadContexts.Add(payloadContext);
        }

        public override InteliChartSendResultDetails CreatePayloads(IcProcessorDto icProcessorDto)
        {
            var (examList, resultDetails) = GetOutOfDateList<PathologyResult_OutOfDate_DTO>(icProcessorDto);
            // On a null or empty list, resultDetails is handed back without any payloads added
            // here.
            if (examList == null || examList.Count == 0)
            {
                return resultDetails;
            }

            // A save has no delete processor, so null is passed. The base loop catches each
            // record's mapping failure separately, so one bad record does not stop the rest.
            MapAndAddPayloads(icProcessorDto, null, resultDetails, examList);
            return resultDetails;
        }

        private static string CreateDiagnosticMessage(SavePathologyResultDto pathologyResult)
        {
            // Gives, for example, "Pathology Result for Patient [ID: 123, Encounter ID: 456, Test
            // Description: Biopsy]". Null fields interpolate as empty text.
            return $"Pathology Result for Patient [ID: {pathologyResult.VendorPersonId}, Encounter ID: {pathologyResult.VendorEncounterId}, Test Description: {pathologyResult.TestDescription}]";
        }
    }
}
