/*
 * Maps out-of-date Medication_OutOfDate_DTO rows into SavlanleRiationDto payloads, with one
 * PayloadContext per row appended to the send result. CreatePayloads fetches the list and passes
 * it to the inherited MapAndAddPayloads. MapAndAddPayload copies and converts the row's fields,
 * while CreateAndAddPayloadFailure adds a rejected, payload-less context for a row that could not
 * be mapped. Both paths key the context by RelPatientMedicationUid under the
 * "RelPatientMedication" label.
 */
using FrameworkBO.Server.InteliChart.Extensions;
using FrameworkBO.Server.InteliChart.Infrastructure;
using FrameworkBO.Server.InteliChart.Interfaces;
using FrameworkBO.Server.InteliChart.Models;
using cyviRix.FrameworkBO.ServerLogging.Interfaces;
using cyviRix.Prm.BusinessObject;
using Neo.Core;

namespace FrameworkBO.Server.InteliChart.Payloads
{
    public class SavlanleRiation : PayloadsBaseWithLoopErrorHandling<Medication_OutOfDate_DTO, SavlanleRiationDto>, IInteliChartPayloads
    {
        /// <summary>
        /// Supplies the practice id stamped on every payload; it is not read from the row.
        /// </summary>
        private readonly IVendorPracticeIdService _vendorPracticeIdService;

        public SavlanleRiation(cyviRix.FrameworkBO.Interfaces.IAppServerDbContext dbContextProvider, IPayloadBaseService payloadBaseService, IInteliChartLogger logger, 
            IVendorPracticeIdService vendorPracticeIdService, IInteliChartIcMessageLogger inteliChartIcMessageLogger)
            : base(dbContextProvider, payloadBaseService, logger, inteliChartIcMessageLogger)
        {
            _vendorPracticeIdService = vendorPracticeIdService;
        }

        /// <summary>
        /// Keeps the identifiers a successful mapping would use so the failed row can be traced,
        /// but sets no payload and marks the context locally rejected.
        /// </summary>
        public override void CreateAndAddPayloadFailure<T>(IcProcessorDto icProcessorDto, IcDeleteProcessorDto icDeleteProcessorDto, InteliChartSendResultDetails srd, T viewObject)
        {
            Medication_OutOfDate_DTO medication = viewObject as Medication_OutOfDate_DTO;
            PayloadContext payloadContext = new PayloadContext(icProcessorDto)
            {
                MessageObjectId = medication.RelPatientMedicationUid,
                DiagnosticMessage = "Exception creating save DTO",
                Payload = null
            };
            payloadContext.AddTransactedIdentifier(payloadContext.MessageName, "RelPatientMedication", medication.RelPatientMedicationUid);
            payloadContext.SetLocalRejected("Exception creating save DTO");
            srd.PayloadContexts.Add(payloadContext);
        }

        public override void MapAndAddPayload<T>(IcProcessorDto icProcessorDto, IcDeleteProcessorDto icDeleteProcessorDto, InteliChartSendResultDetails srd, T viewObject)
        {
            Medication_OutOfDate_DTO medication = viewObject as Medication_OutOfDate_DTO;
            // Ids become strings via ToString, and dates go through DateHelper.StandardFormat. The
            // integer flags CanBeGeneric and IsPrescribedElsewhere become true only when exactly
            // 1, so 0, 2 or any other value gives false. Brand and generic names come from the
            // row's lowercase brand and generic fields.
            SavlanleRiationDto saveMedication = new SavlanleRiationDto
            {
                VendorMedicationId = medication.RelPatientMedicationUid.ToString(),
                VendorPersonId = medication.PersonUid.ToString(),
                VendorPracticeId = _vendorPracticeIdService.VendorPracticeId(),
                VendorEncounterId = medication.VisitUid.ToString(),
                VendorProviderId = medication.ProviderUid.ToString(),
                NDCCode = medication.NDCCode,
                StartDate = DateHelper.StandardFormat(medication.StartDate),
                StopDate = DateHelper.StandardFormat(medication.StopDate),
                Sig = medication.Sig,
                Dosage = medication.Dosage,
                Quantity = medication.Quantity,
                Refills = medication.Refills,
                RefillInstructions = medication.RefillInstructions,
                BrandName = medication.brand,
                GenericName = medication.generic,
                CanBeGeneric = medication.CanBeGeneric == 1,
                PrescribedBy = medication.PrescribedBy,
                RxNormCode = medication.RxNormCode,
                NCIRouteCode = medication.NCIRouteCode,
                IsPrescribedElsewhere = medication.IsPrescribedElsewhere == 1,
                VendorModifyDate = DateHelper.StandardFormat(medication.VendorModifyDate),
                Type = GetMedicationType(medication)
            };

            // Nothing is validated here, so every mapped row is added without a rejection.
            PayloadContext payloadContext = new PayloadContext(icProcessorDto)
            {
                MessageObjectId = medication.RelPatientMedicationUid,
                DiagnosticMessage = CreateDiagnosticMessage(medication),
                Payload = saveMedication
            };
            payloadContext.AddTransactedIdentifier(payloadContext.MessageName, "RelPatientMedication", medication.RelPatientMedicationUid);
            srd.PayloadContexts.Add(payloadContext); 
        }


        /// <summary>
        /// A null or empty list returns the details from GetOutOfDateList unchanged. Null is passed
        /// for the delete processor because only saves are built.
        /// </summary>
        public override InteliChartSendResultDetails CreatePayloads(IcProcessorDto icProcessorDto)
        {
            (var medications, InteliChartSendResultDetails icResultDetails) = GetOutOfDateList(icProcessorDto);

            if (medications == null || medications.Count == 0)
            {
                return icResultDetails;
            }

            MapAndAddPayloads(icProcessorDto, null, icResultDetails, medications);

            return icResultDetails;
        }

        /// <summary>
        /// "1" gives OTC and "2" gives Prescription. Anything else, including null, an empty string
        /// or "3", gives Unknown rather than failing.
        /// </summary>
        private MedicationType GetMedicationType(Medication_OutOfDate_DTO medication)
        {
            switch (medication.Type)
            {
                case "1":
                    return MedicationType.OTC;
                case "2":
                    return MedicationType.Prescription;
                default:
                    return MedicationType.Unknown;
            }
        }

        /// <summary>
        /// Appends the brand and generic names to the patient text from PatientDM. For example,
        /// brand B and generic G give the patient text followed by "Medication: B, G".
        /// </summary>
        private static string CreateDiagnosticMessage(Medication_OutOfDate_DTO medication)
        {
            return $"{medication.PatientDM()}Medication: {medication.brand}, {medication.generic}";
        }
    }
}
