/*
 * Builds save payloads for out-of-date imaging results read as Attachment_OutOfDate_DTO rows.
 * CreatePayloads fetches the rows along with the send-result details, stops early on an empty
 * list, and hands the rest to the inherited MapAndAddPayloads. MapAndAddPayload copies the vendor
 * ids and derives a test code, an observation date and a two-value result flag. It then appends a
 * PayloadContext keyed by VendorImagingResultId parsed as a Guid. CreateAndAddPayloadFailure
 * appends a rejected context with no payload, keyed the same way.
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
    public class SaveImagingResult : PayloadsBaseWithLoopErrorHandling, IInteliChartPayloads, IServiceInstanceWithInstanceId
    {
        /// <summary>
        /// Source of the practice id placed on each imaging result payload.
        /// </summary>
        private readonly IVendorPracticeIdService _vendorPracticeIdService;

        public SaveImagingResult(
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
            var item = viewObject as Attachment_OutOfDate_DTO;

            // VendorImagingResultId must parse as a Guid in the mapping path; here a non-Guid string
            // is recorded with an empty id so the row is still rejected.
            Guid.TryParse(item.VendorImagingResultId, out var attachmentUid);
            var payloadContext = new PayloadContext(icProcessorDto)
            {
                MessageObjectId = attachmentUid,
                DiagnosticMessage = "Exception creating save DTO",
                Payload = null
            };
            // The object id and the transacted identifier are both the parsed attachment uid,
            // matching the mapping path.
            payloadContext.AddTransactedIdentifier(
                payloadContext.MessageName,
                "Attachment",
                attachmentUid);
            // Rejected locally with a null payload, so no DTO is built for this row.
            payloadContext.SetLocalRejected("Exception creating save DTO");

            srd.PayloadContexts.Add(payloadContext);
        }

        public override void MapAndAddPayload<T>(
            IcProcessorDto icProcessorDto, 
            IcDeleteProcessorDto icDeleteProcessorDto, 
            InteliChartSendResultDetails srd, 
            T viewObject)
        {
            var item = viewObject as Attachment_OutOfDate_DTO;

            // Vendor ids are copied as strings without any Guid check; only VendorImagingResultId
            // is parsed later. The modify date uses the no-milliseconds format, unlike the other
            // payload classes.
            var result = new SaveImagingResultDto
            {
                VendorImagingResultId = item.VendorImagingResultId,
                VendorPersonId = item.VendorPersonId,
                VendorPracticeId = _vendorPracticeIdService.VendorPracticeId(),
                VendorEncounterId = item.VendorEncounterId,
                VendorModifyDate = DateHelper.StandardFormatNoMillis(item.VendorModifyDate),
                VendorOrderingProviderId = item.VendorOrderingProviderId,
                VendorLaboratoryId = item.VendorLaboratoryId
            };

            // A test code is built only when both ProcedureCode and CodeSystemType are non-empty.
            // If the system is anything but "16", the code keeps only its name and no
            // CodeSystemType is set. For example, ProcedureCode "X1" with "16" yields a CPT4 code,
            // and with "5" it yields a name-only code.
            if (!string.IsNullOrEmpty(item.ProcedureCode) && !string.IsNullOrEmpty(item.CodeSystemType))
            {
                result.TestCode = new SystemCodeDto
                {
                    Name = item.ProcedureCode
                };

                if (item.CodeSystemType == "16")
                {
                    result.TestCode.CodeSystemType = CodeSystemType.CPT4;
                }
            }

            // A null or DateTime.MinValue observation date is sent as null. Any other value goes
            // through StandardFormatNoZeroTime with the fixed "12:34:56" argument.
            var observationDate = item.ObservationDate == null || item.ObservationDate == DateTime.MinValue
                ? default
                : DateHelper.StandardFormatNoZeroTime(item.ObservationDate.Value, "12:34:56");
            result.TestDescription = item.TestDescription;
            result.ObservationDate = observationDate;
            // Flags collapse to two values. Null, empty, or "N" in any case or padding (for
            // example " n ") gives "N"; anything else, such as "H", gives "A".
            result.ResultFlags = string.IsNullOrEmpty(item.ResultFlags) 
                || item.ResultFlags.ToUpper().Trim() == "N"
                ? "N" : "A";
            result.ResultNarrative = item.ResultNarrative;
            // new Guid throws on a null or non-Guid string. It does so after the DTO is built but
            // before any context is added, so such a row adds nothing in this method.
            var attachmentUid = new Guid(item.VendorImagingResultId);
            var payloadContext = new PayloadContext(icProcessorDto)
            {
                MessageObjectId = attachmentUid,
                DiagnosticMessage = CreateDiagnosticMessage(item),
                Payload = result
            };
            payloadContext.AddTransactedIdentifier(
                payloadContext.MessageName,
                "Attachment",
                attachmentUid);

            srd.PayloadContexts.Add(payloadContext);
        }

        public override InteliChartSendResultDetails CreatePayloads(IcProcessorDto icProcessorDto)
        {
            // Returns srd with no contexts added when the base yields no rows.
            var (imagingResults, srd) = GetOutOfDateList<Attachment_OutOfDate_DTO>(icProcessorDto);
            if (imagingResults == null || imagingResults.Count == 0)
                return srd;

            MapAndAddPayloads(icProcessorDto, null, srd, imagingResults);

            return srd;
        }

        /// <summary>
        /// The diagnostic text adds the patient's inactive flag and the attachment content type,
        /// neither of which is part of the payload.
        /// </summary>
        private static string CreateDiagnosticMessage(Attachment_OutOfDate_DTO attachment)
        {
            return
                $"{attachment.PatientDM()}, " +
                $"Inactive:{attachment.PatientInactive}), " +
                $"VendorImagingResultId({attachment.VendorImagingResultId})," +
                $"AttachmentContentType({attachment.AttachmentContentType})";
        }
    }
}
