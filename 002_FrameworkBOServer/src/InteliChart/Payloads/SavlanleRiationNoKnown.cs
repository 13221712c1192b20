/*
 * Maps out-of-date Medication_No_Known_OutOfDate_DTO rows into SavlanleRiationNoKnownDto payloads,
 * each wrapped in a PayloadContext and appended to the send result. CreatePayloads fetches the
 * list and passes it to the inherited MapAndAddPayloads. MapAndAddPayload copies the row's patient
 * and date fields, and CreateAndAddPayloadFailure adds a rejected context with no payload for a
 * row that could not be mapped. Both paths use VendorPersonId as the message object id and as the
 * transacted identifier under the "Patient" label.
 */
using FrameworkBO.Server.InteliChart.Extensions;
using FrameworkBO.Server.InteliChart.Infrastructure;
using FrameworkBO.Server.InteliChart.Interfaces;
using FrameworkBO.Server.InteliChart.Models;
using cyviRix.FrameworkBO.ServerLogging.Interfaces;
using Neo.Core;

namespace FrameworkBO.Server.InteliChart.Payloads
{
    /// <summary>
    /// Builds save payloads for "no known medications" statements; unlike SavlanleRiation, these are
    /// keyed by the patient, not by a medication row.
    /// </summary>
    public class SavlanleRiationNoKnown : PayloadsBaseWithLoopErrorHandling<Medication_No_Known_OutOfDate_DTO, SavlanleRiationNoKnownDto>, IInteliChartPayloads
    {
        /// <summary>
        /// Stamps the same practice id on every payload, independent of the row.
        /// </summary>
        private readonly IVendorPracticeIdService _vendorPracticeIdService;

        public SavlanleRiationNoKnown(cyviRix.FrameworkBO.Interfaces.IAppServerDbContext dbContextProvider, IPayloadBaseService payloadBaseService, IInteliChartLogger logger, 
            IVendorPracticeIdService vendorPracticeIdService, IInteliChartIcMessageLogger inteliChartIcMessageLogger)
            : base(dbContextProvider, payloadBaseService, logger, inteliChartIcMessageLogger)
        {
            _vendorPracticeIdService = vendorPracticeIdService;
        }

        /// <summary>
        /// The failure context carries the same VendorPersonId identifiers as a successful one, so
        /// a rejected row still points at its patient. It has no payload and is marked locally
        /// rejected.
        /// </summary>
        public override void CreateAndAddPayloadFailure<T>(IcProcessorDto icProcessorDto, IcDeleteProcessorDto icDeleteProcessorDto, InteliChartSendResultDetails srd, T viewObject)
        {
            Medication_No_Known_OutOfDate_DTO medicationNoKnown = viewObject as Medication_No_Known_OutOfDate_DTO;
            PayloadContext payloadContext = new PayloadContext(icProcessorDto)
            {
                MessageObjectId = medicationNoKnown.VendorPersonId,
                DiagnosticMessage = "Exception creating save DTO",
                Payload = null
            };
            payloadContext.AddTransactedIdentifier(payloadContext.MessageName, "Patient", medicationNoKnown.VendorPersonId);
            payloadContext.SetLocalRejected("Exception creating save DTO");
            srd.PayloadContexts.Add(payloadContext);
        }

        public override void MapAndAddPayload<T>(IcProcessorDto icProcessorDto, IcDeleteProcessorDto icDeleteProcessorDto, InteliChartSendResultDetails srd, T viewObject)
        {
            Medication_No_Known_OutOfDate_DTO medicationNoKnown = viewObject as Medication_No_Known_OutOfDate_DTO;

            // VendorMedicationId is still read from the row and converted with ToString, even
            // though the context is keyed by VendorPersonId. Both dates pass through
            // DateHelper.StandardFormat, and the patient name and external id are copied as they
            // are.
            SavlanleRiationNoKnownDto saveMedicationNoKnown = new SavlanleRiationNoKnownDto
            {
                ReportedDate = DateHelper.StandardFormat(medicationNoKnown.ReportedDate),
                VendorMedicationId = medicationNoKnown.VendorMedicationId.ToString(),
                VendorModifyDate = DateHelper.StandardFormat(medicationNoKnown.VendorModifyDate),
                PatientExternalId = medicationNoKnown.PatientExternalId,
                PatientLastName = medicationNoKnown.PatientLastName,
                PatientFirstName = medicationNoKnown.PatientFirstName,
                VendorPersonId = medicationNoKnown.VendorPersonId.ToString(),
                VendorPracticeId = _vendorPracticeIdService.VendorPracticeId()
            };

            // No validation is applied, so each mapped row is added without a rejection.
            PayloadContext payloadContext = new PayloadContext(icProcessorDto)
            {
                MessageObjectId = medicationNoKnown.VendorPersonId,
                DiagnosticMessage = CreateDiagnosticMessage(medicationNoKnown),
                Payload = saveMedicationNoKnown
            };
            payloadContext.AddTransactedIdentifier(payloadContext.MessageName, "Patient", medicationNoKnown.VendorPersonId);
            srd.PayloadContexts.Add(payloadContext);
        }

        /// <summary>
        /// A null or empty list returns the details from GetOutOfDateList unchanged. Null is passed
        /// for the delete processor because only saves are built.
        /// </summary>
        public override InteliChartSendResultDetails CreatePayloads(IcProcessorDto icProcessorDto)
        {
            (var medicationNoKnowns, InteliChartSendResultDetails icResultDetails) = GetOutOfDateList(icProcessorDto);

            if (medicationNoKnowns == null || medicationNoKnowns.Count == 0)
            {
                return icResultDetails;
            }

            MapAndAddPayloads(icProcessorDto, null, icResultDetails, medicationNoKnowns);

            return icResultDetails;
        }

        /// <summary>
        /// The message is only the patient text from PatientDM, since this payload carries no drug
        /// name to add.
        /// </summary>
        private static string CreateDiagnosticMessage(Medication_No_Known_OutOfDate_DTO medicationNoKnown)
        {
            return medicationNoKnown.PatientDM();
        }
    }
}
