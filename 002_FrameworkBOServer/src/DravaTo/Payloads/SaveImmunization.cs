/*
 * Maps out-of-date immunization history rows into save payloads. CreatePayloads gets the rows and
 * the send-result details from the base, returns early when there are none, and otherwise passes
 * them to the inherited MapAndAddPayloads. MapAndAddPayload formats dates, turns a flag into a
 * string, and derives an optional coded immunization through SetImmunizationCode before appending
 * a PayloadContext. CreateAndAddPayloadFailure appends a rejected context with no payload. Both
 * paths use VendorImmunizationId as the object id and as the transacted identifier on
 * ImmunizationHistory.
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
    public class SaveImmunization : PayloadsBaseWithLoopErrorHandling, IInteliChartPayloads, IServiceInstanceWithInstanceId
    {
        /// <summary>
        /// Practice id source; its value is written to VendorPracticeID on each payload.
        /// </summary>
        private readonly IVendorPracticeIdService _vendorPracticeIdService;

        public SaveImmunization(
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
            // Only the row id is read here, so a rejected row and a mapped row for the same
            // immunization differ only in payload and state.
            var item = viewObject as ImmunizationHistory_OutOfDate_DTO;

            var payloadContext = new PayloadContext(icProcessorDto)
            {
                MessageObjectId = item.VendorImmunizationId,
                DiagnosticMessage = "Exception creating save DTO",
                Payload = null
            };
            payloadContext.AddTransactedIdentifier(
                payloadContext.MessageName,
                "ImmunizationHistory",
                item.VendorImmunizationId);
            // Rejected locally with the generic text and a null payload.
            payloadContext.SetLocalRejected("Exception creating save DTO");

            srd.PayloadContexts.Add(payloadContext);
        }

        public override void MapAndAddPayload<T>(
            IcProcessorDto icProcessorDto, 
            IcDeleteProcessorDto icDeleteProcessorDto, 
            InteliChartSendResultDetails srd, 
            T viewObject)
        {
            var item = viewObject as ImmunizationHistory_OutOfDate_DTO;
            // The result is null unless the row has a non-blank name with code system 16, in which
            // case ImmunizationCode in the payload is left null.
            var immunizationCode = SetImmunizationCode(item.ImmunizationCode_Name, item.ImmunizationCode_CodeSystemType);

            // Immunization and expiration dates use the date-only format, while the modify date
            // uses the full format. ImmunizationDateHasTime is sent as the literal string "true"
            // or "false". CVXCode and the provider, encounter and location ids are copied
            // unchanged.
            var immunization = new SaveImmunizationDto
            {
                VendorPersonId = item.VendorPersonId.ToString(),
                VendorPracticeID = _vendorPracticeIdService.VendorPracticeId(),
                VendorImmunizationId = item.VendorImmunizationId.ToString(),
                ImmunizationDate = DateHelper.StandardDateFormat(item.ImmunizationDate),
                ImmunizationDateHasTime = item.ImmunizationDateHasTime ? "true" : "false",
                Name = item.Name,
                Comments = item.Comments,
                Amount = item.Amount,
                LotNumber = item.LotNumber,
                ExpirationDate = DateHelper.StandardDateFormat(item.ExpirationDate),
                MfgName = item.MfgName,
                Route = item.Route,
                Site = item.Site,
                CVXCode =  item.CVXCode,
                VendorProviderId = item.VendorProviderId,
                VendorEncounterId = item.VendorEncounterId,
                VendorLocationId = item.VendorLocationId,
                VendorModifyUserId = item.VendorModifyUserId.ToString(),
                VendorModifyDate = DateHelper.StandardFormat(item.VendorModifyDate),
                CdaActStatusType = item.CdaActStatusType,
                ImmunizationStatus = item.ImmunizationStatus,
                RefusalCode = item.RefusalCode,
                ImmunizationCode = immunizationCode
            };
            // Same keys as the failure path: the object id and the transacted identifier are both
            // VendorImmunizationId.
            var payload = new PayloadContext(icProcessorDto)
            {
                MessageObjectId = item.VendorImmunizationId,
                DiagnosticMessage = CreateDiagnosticMessage(item),
                Payload = immunization
            };
            payload.AddTransactedIdentifier(
                payload.MessageName,
                "ImmunizationHistory",
                item.VendorImmunizationId);

            srd.PayloadContexts.Add(payload);
        }

        public override InteliChartSendResultDetails CreatePayloads(IcProcessorDto icProcessorDto)
        {
            // A null or empty list returns srd with no contexts added by this class.
            var (immunizations, srd) = GetOutOfDateList<ImmunizationHistory_OutOfDate_DTO>(icProcessorDto);
            if (immunizations == null || immunizations.Count == 0)
                return srd;

            // Saves have no delete processor, so null is passed.
            MapAndAddPayloads(icProcessorDto, null, srd, immunizations);

            return srd;
        }

        /// <summary>
        /// The diagnostic text shows the patient text, the CVX code and the raw ImmunizationDate,
        /// not the date-only formatted value sent in the payload.
        /// </summary>
        private static string CreateDiagnosticMessage(ImmunizationHistory_OutOfDate_DTO immunizationHistory)
        {
            return
                $"{immunizationHistory.PatientDM()}, " +
                $"Code:{immunizationHistory.CVXCode}, " +
                $"Date:{immunizationHistory.ImmunizationDate}";
        }

        /// <summary>
        /// Returns a CPT4 code only when the name is non-blank and the system is 16. For example,
        /// ("X1", 16) gives Name "X1" with CPT4, while ("X1", 12), ("X1", null) and ("  ", 16) all
        /// give null. Unlike the imaging mapping, no name-only code is produced for other systems.
        /// </summary>
        private SystemCodeDto SetImmunizationCode(string name, int? codeSystemType)
        {
            if (string.IsNullOrWhiteSpace(name))
                return null;

            if (!codeSystemType.HasValue)
                return null;

            if (codeSystemType != 16)
                return null;

            return new SystemCodeDto
            {
                Name = name,
                CodeSystemType = CodeSystemType.CPT4
            };
        }
    }
}
