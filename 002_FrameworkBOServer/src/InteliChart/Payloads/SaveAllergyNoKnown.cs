/*
 * Builds save payloads that report a patient's no-known-allergy statement from
 * Allergy_NoKnown_OutOfDate_DTO records. CreatePayloads fetches the out-of-date list through the
 * base class and passes a non-empty list to MapAndAddPayloads. MapAndAddPayload maps each record
 * into a SaveAllergyNoKnownDto. CreateAndAddPayloadFailure adds a locally rejected context with no
 * payload. Entries use PersonUid as the message object id but VendorAllergyId as the transacted
 * PatientHistory identifier.
 */
using System;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.ServerLogging.Interfaces;
using cyviRix.FrameworkBO.Util.ServiceUtils;
using FrameworkBO.Server.InteliChart.Extensions;
using FrameworkBO.Server.InteliChart.Infrastructure;
using FrameworkBO.Server.InteliChart.Interfaces;
using FrameworkBO.Server.InteliChart.Models;
using JetBrains.Annotations;

namespace FrameworkBO.Server.InteliChart.Payloads;

[UsedImplicitly]
public class SaveAllergyNoKnown : PayloadsBaseWithLoopErrorHandling, IInteliChartPayloads, IServiceInstanceWithInstanceId
{
    private readonly IVendorPracticeIdService _vendorPracticeIdService;

    public SaveAllergyNoKnown(
        IAppServerDbContext dbContextProvider,
        IPayloadBaseService payloadBaseService,
        IInteliChartLogger logger,
        IVendorPracticeIdService vendorPracticeIdService,
        IInteliChartIcMessageLogger inteliChartIcMessageLogger
    ) : base(dbContextProvider, payloadBaseService, logger, inteliChartIcMessageLogger)
    {
        _vendorPracticeIdService = vendorPracticeIdService;
    }

    public override void CreateAndAddPayloadFailure<T>(IcProcessorDto icProcessorDto, IcDeleteProcessorDto icDeleteProcessorDto, InteliChartSendResultDetails srd, T viewObject)
    {
        // Callers must pass an Allergy_NoKnown_OutOfDate_DTO. Any other type casts to null, and
        // the null-forgiving access below would throw.
        var allergyNoKnown = viewObject as Allergy_NoKnown_OutOfDate_DTO;

        var payloadContext = new PayloadContext(icProcessorDto)
        {
            MessageObjectId = allergyNoKnown!.PersonUid,
            DiagnosticMessage = "Exception creating save DTO",
            Payload = null
        };
        // The identifier uses VendorAllergyId while MessageObjectId uses PersonUid, and the
        // success path keeps the same pairing.
        payloadContext.AddTransactedIdentifier(payloadContext.MessageName, "PatientHistory", allergyNoKnown.VendorAllergyId);
        payloadContext.SetLocalRejected("Exception creating save DTO");
        srd.PayloadContexts.Add(payloadContext);
    }

    public override void MapAndAddPayload<T>(IcProcessorDto icProcessorDto, IcDeleteProcessorDto icDeleteProcessorDto, InteliChartSendResultDetails srd, T viewObject)
    {
        var allergyNoKnown = viewObject as Allergy_NoKnown_OutOfDate_DTO;

        // Provider and encounter ids become null when they are null or Guid.Empty.
        // VendorModifyDate comes from the single no-known modification time, with no second
        // timestamp to compare.
        var payloadDto = new SaveAllergyNoKnownDto
        {
            VendorAllergyId = allergyNoKnown!.VendorAllergyId.ToString(),
            VendorPersonId = allergyNoKnown.PersonUid.ToString()!,
            VendorPracticeId = _vendorPracticeIdService.VendorPracticeId(),
            VendorProviderId = allergyNoKnown.ProviderUid == null || allergyNoKnown.ProviderUid == Guid.Empty ? null : allergyNoKnown.ProviderUid.ToString(),
            VendorEncounterId = allergyNoKnown.VisitUid == null || allergyNoKnown.VisitUid == Guid.Empty ? null : allergyNoKnown.VisitUid.ToString(),
            ReportedDate = allergyNoKnown.ReportedDate.StandardFormat(),
            NoKnownAllergySourceType = allergyNoKnown.NoKnownAllergySourceType,
            VendorModifyDate = allergyNoKnown.AllergyNoKnownLastModifiedDateTime.StandardFormat()
        };

        var payloadContext = new PayloadContext(icProcessorDto)
        {
            MessageObjectId = allergyNoKnown.PersonUid,
            DiagnosticMessage = CreateDiagnosticMessage(allergyNoKnown),
            Payload = payloadDto
        };
        payloadContext.AddTransactedIdentifier(payloadContext.MessageName, "PatientHistory", allergyNoKnown.VendorAllergyId);
        srd.PayloadContexts.Add(payloadContext);
    }

    public override InteliChartSendResultDetails CreatePayloads(IcProcessorDto icProcessorDto)
    {
        var result = GetOutOfDateList<Allergy_NoKnown_OutOfDate_DTO>(icProcessorDto);

        var srd = result.Item2;
        var allergyList = result.Item1;
        if (allergyList == null || allergyList.Count == 0)
        {
            return srd;
        }

        // No delete-processor DTO is supplied, and neither override here reads it.
        MapAndAddPayloads(icProcessorDto, null, srd, allergyList);
        return srd;
    }

    /// <summary>
    /// Source type 1 prints "No Known Food Allergies", any other value prints "No Known Drug
    /// Allergies", and null prints "No Known Allergies". For example, a null type gives
    /// "&lt;patient text&gt;, No Known Allergies, Reported Date(...)".
    /// </summary>
    private static string CreateDiagnosticMessage(Allergy_NoKnown_OutOfDate_DTO allergyNoKnown)
    {
        var text = $"{allergyNoKnown.PatientDM()}," 
            + (allergyNoKnown.NoKnownAllergySourceType is { } v1 
                ? (v1 == 1 ? " No Known Food Allergies," : " No Known Drug Allergies,")
                : " No Known Allergies,")
            + $" Reported Date({allergyNoKnown.ReportedDate})";
        return text;
    }
}
