/*
 * Builds encounter-diagnosis save payloads from out-of-date visit diagnosis rows and collects them
 * in one send-result object. CreatePayloads gets the row list and that result object from the
 * inherited GetOutOfDateList, then passes the list to the inherited MapAndAddPayloads. Both
 * overrides append one PayloadContext per row to srd.PayloadContexts. Each context is keyed by the
 * diagnosis id, set as MessageObjectId and as a "VisitDiagnosis" transacted identifier.
 */
using FrameworkBO.Server.InteliChart.Extensions;
using FrameworkBO.Server.InteliChart.Infrastructure;
using FrameworkBO.Server.InteliChart.Interfaces;
using FrameworkBO.Server.InteliChart.Models;
using cyviRix.FrameworkBO.ServerLogging.Interfaces;
using cyviRix.FrameworkBO.Interfaces;
using System.Collections.Generic;

namespace FrameworkBO.Server.InteliChart.Payloads
{
    public class SaveEncounterDiagnoses : PayloadsBaseWithLoopErrorHandling, IInteliChartPayloads
    {
        public SaveEncounterDiagnoses(IAppServerDbContext dbContextProvider,
            IPayloadBaseService payloadBaseService,
            IInteliChartLogger logger,
            IInteliChartIcMessageLogger inteliChartIcMessageLogger) : base(dbContextProvider, payloadBaseService, logger, inteliChartIcMessageLogger)
        {
        }

        public override void CreateAndAddPayloadFailure<T>(IcProcessorDto icProcessorDto, IcDeleteProcessorDto icDeleteProcessorDto, InteliChartSendResultDetails srd, T viewObject)
        {
            var visitDiagnosis_OutOfDate_DTO = viewObject as VisitDiagnosis_OutOfDate_DTO;
            // The context has no payload, so the only things it records for this row are the
            // diagnosis id and the rejection text.
            PayloadContext pc = new PayloadContext(icProcessorDto)
            {
                MessageObjectId = visitDiagnosis_OutOfDate_DTO.VendorEncounterDiagnosisId,
                DiagnosticMessage = "Exception creating save DTO",
                Payload = null
            };

            pc.AddTransactedIdentifier(pc.MessageName, "VisitDiagnosis", visitDiagnosis_OutOfDate_DTO.VendorEncounterDiagnosisId);
            // Uses the same text as the diagnostic message, so the rejection matches what was
            // logged for this row.
            pc.SetLocalRejected("Exception creating save DTO");
            srd.PayloadContexts.Add(pc);
        }

        public override void MapAndAddPayload<T>(IcProcessorDto icProcessorDto, IcDeleteProcessorDto icDeleteProcessorDto, InteliChartSendResultDetails srd, T viewObject)
        {
            var visitDiagnosis_OutOfDate_DTO = viewObject as VisitDiagnosis_OutOfDate_DTO;
            var visitDiagnosis = GetEncounterDiagnosis(visitDiagnosis_OutOfDate_DTO);
            // Each save payload holds a one-element diagnosis list, so every row becomes its own
            // message.
            var encounterDiagnosisDto = new List<EncounterDiagnosisDto> { visitDiagnosis };
            var row = new SaveEncounterDiagnosisDto()
            {
                VendorEncounterId = visitDiagnosis_OutOfDate_DTO.VendorEncounterId.ToString(),
                VendorPersonId = visitDiagnosis_OutOfDate_DTO.VendorPersonId.ToString(),
                Diagnoses = encounterDiagnosisDto
            };

            var pc = new PayloadContext(icProcessorDto)
            {
                MessageObjectId = new System.Guid(visitDiagnosis.VendorEncounterDiagnosisId),
                DiagnosticMessage = CreateDiagnosticMessage(visitDiagnosis),
                Payload = row,
            };

            pc.AddTransactedIdentifier(pc.MessageName, "VisitDiagnosis", new System.Guid(visitDiagnosis.VendorEncounterDiagnosisId));
            srd.PayloadContexts.Add(pc);
        }

        public override InteliChartSendResultDetails CreatePayloads(IcProcessorDto icProcessorDto)
        {
            var (visitDiagnoses_OutOfDate_DTOs, srd) = GetOutOfDateList<VisitDiagnosis_OutOfDate_DTO>(icProcessorDto);
            // With a null or empty list, srd is returned without any payload contexts added.
            if ((visitDiagnoses_OutOfDate_DTOs == null) || (visitDiagnoses_OutOfDate_DTOs.Count == 0))
            {
                return srd;
            }

            // Passes null for the delete DTO because this path only creates save payloads.
            MapAndAddPayloads(icProcessorDto, null, srd, visitDiagnoses_OutOfDate_DTOs);

            return srd;
        }

        private string CreateDiagnosticMessage(EncounterDiagnosisDto visitDiagnosis)
        {
            // The result has the form "<PatientDM text>, VisitDiagnosisUid(<diagnosis id>)", which
            // ties a logged message to both the patient and the diagnosis.
            var diagnosticMessage = $"{visitDiagnosis.PatientDM()}, VisitDiagnosisUid({visitDiagnosis.VendorEncounterDiagnosisId})";

            return diagnosticMessage;
        }

        private EncounterDiagnosisDto GetEncounterDiagnosis(VisitDiagnosis_OutOfDate_DTO row)
        {
            // Id fields are converted with ToString, and VendorModifyDate is reformatted with
            // DateHelper.StandardFormat. ReportedDate, the code, type and description fields, the
            // Snomed code and the patient fields are copied unchanged.
            return new EncounterDiagnosisDto()
            {
                VendorProviderId = row.VendorProviderId.ToString(),
                VendorEncounterDiagnosisId = row.VendorEncounterDiagnosisId.ToString(),
                ReportedDate = row.ReportedDate,
                SourceDxCode = row.SourceDxCode,
                SourceDxType = row.SourceDxType,
                SourceDxDescription = row.SourceDxDescription,
                VendorModifyUserId = row.VendorModifyUserId.ToString(),
                VendorModifyDate = DateHelper.StandardFormat(row.VendorModifyDate),
                SnomedCode = row.SnomedCode,
                PatientExternalId = row.PatientExternalId,
                PatientFirstName = row.PatientFirstName,
                PatientLastName = row.PatientLastName
            };
        }
    }
}
