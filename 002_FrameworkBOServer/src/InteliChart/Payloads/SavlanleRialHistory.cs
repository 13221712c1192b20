/*
 * Turns out-of-date patient medical-history rows into SavlanleRialHistoryDto messages, one
 * PayloadContext per row, all collected into a shared InteliChartSendResultDetails. CreatePayloads
 * fetches the rows through the inherited GetOutOfDateList and hands them to the inherited
 * MapAndAddPayloads. MapAndAddPayload maps a single row, and CreateAndAddPayloadFailure adds a
 * locally rejected context with no payload. Each row is tracked by two ids:
 * PatientProblemDiagnosisHistoryUid serves as MessageObjectId, and GroupingUid serves as both the
 * transacted identifier and the vendor medical-history id.
 */
using System;
using FrameworkBO.Server.InteliChart.Extensions;
using FrameworkBO.Server.InteliChart.Infrastructure;
using FrameworkBO.Server.InteliChart.Interfaces;
using FrameworkBO.Server.InteliChart.Models;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.ServerLogging.Interfaces;
using cyviRix.FrameworkBO.Util.ServiceUtils;

namespace FrameworkBO.Server.InteliChart.Payloads;

public class SavlanleRialHistory : PayloadsBaseWithLoopErrorHandling, IInteliChartPayloads, IServiceInstanceWithInstanceId
{
    private readonly IVendorPracticeIdService _vendorPracticeIdService;

    public SavlanleRialHistory(IAppServerDbContext dbContextProvider, IPayloadBaseService payloadBaseService,
        IInteliChartLogger logger, IVendorPracticeIdService vendorPracticeIdService,
        IInteliChartIcMessageLogger inteliChartIcMessageLogger)
        : base(dbContextProvider, payloadBaseService, logger, inteliChartIcMessageLogger)
    {
        _vendorPracticeIdService = vendorPracticeIdService;
    }

    public override void CreateAndAddPayloadFailure<T>(IcProcessorDto icProcessorDto,
        IcDeleteProcessorDto icDeleteProcessorDto,
        InteliChartSendResultDetails srd, T viewObject)
    {
        // A row of another type yields null here, and the ! access below then throws
        // NullReferenceException.
        var medicalHistory = viewObject as Patient_MedicalHistory_OutOfDate_DTO;

        var payloadContext = new PayloadContext(icProcessorDto)
        {
            MessageObjectId = medicalHistory!.PatientProblemDiagnosisHistoryUid,
            DiagnosticMessage = "Exception creating save DTO",
            Payload = null
        };
        payloadContext.AddTransactedIdentifier(payloadContext.MessageName,
            "PatientProblemDiagnosisHistory",
            medicalHistory.GroupingUid
        );
        payloadContext.SetLocalRejected("Exception creating save DTO");
        srd.PayloadContexts.Add(payloadContext);
    }

    public override void MapAndAddPayload<T>(IcProcessorDto icProcessorDto,
        IcDeleteProcessorDto icDeleteProcessorDto,
        InteliChartSendResultDetails srd, T viewObject)
    {
        var medicalHistory = viewObject as Patient_MedicalHistory_OutOfDate_DTO;

        // Unlike the location payload, nothing here is validated, so each mapped row is added
        // without a local rejection. A DiagnosisDate equal to DateTime.MinValue is treated as
        // unset and sent as null, while ReportedDate and PhysicalExamDate are formatted whatever
        // their value.
        var payload = new SavlanleRialHistoryDto
        {
            VendorPersonId = medicalHistory!.PersonUid.ToString(),
            VendorPracticeId = _vendorPracticeIdService.VendorPracticeId(),
            VendorMedicalHistoryId = medicalHistory.GroupingUid.ToString(),
            ReportedDate = DateHelper.StandardFormat(medicalHistory.ReportedDate),
            PhysicalExamDate = DateHelper.StandardFormat(medicalHistory.PhysicalExamDate),
            DiagnosisDate = medicalHistory.DiagnosisDate != DateTime.MinValue
                ? DateHelper.StandardFormat(medicalHistory.DiagnosisDate)
                : null,
            SourceDisease = medicalHistory.SourceDisease,
            SNOMEDNumber = medicalHistory.SNOMEDNumber,
            VendorModifyDate = DateHelper.StandardFormat(medicalHistory.MedicalHistoryLastModifiedDateTime)
        };

        var payloadContext = new PayloadContext(icProcessorDto)
        {
            MessageObjectId = medicalHistory.PatientProblemDiagnosisHistoryUid,
            DiagnosticMessage = CreateDiagnosticMessage(medicalHistory),
            Payload = payload
        };
        // GroupingUid keys the transacted identifier, not the row's own uid, matching
        // VendorMedicalHistoryId, so rows that share a grouping also share this key.
        payloadContext.AddTransactedIdentifier(payloadContext.MessageName,
            "PatientProblemDiagnosisHistory",
            medicalHistory.GroupingUid
        );
        srd.PayloadContexts.Add(payloadContext);
    }

    public override InteliChartSendResultDetails CreatePayloads(IcProcessorDto icProcessorDto)
    {
        var (outOfDateList, srd) = GetOutOfDateList<Patient_MedicalHistory_OutOfDate_DTO>(icProcessorDto);

        // For a null or empty list, srd is returned without any contexts added by this class.
        if (outOfDateList == null || outOfDateList.Count == 0)
        {
            return srd;
        }

        MapAndAddPayloads(icProcessorDto,
            null, srd,
            outOfDateList
        );
        return srd;
    }

    private static string CreateDiagnosticMessage(Patient_MedicalHistory_OutOfDate_DTO medicalHistory)
    {
        // ReportedDate is interpolated with the default DateTime string form rather than
        // DateHelper.StandardFormat, so this text may differ from the date in the payload.
        return $"{medicalHistory.PatientDM()}), " +
               $"Diagnosis/Disease({medicalHistory.SourceDisease}) " +
               $"Reported Date({medicalHistory.ReportedDate})";
    }
}
