/*
 * Builds outbound allergy save payloads from out-of-date allergy records. CreatePayloads gets the
 * Allergy_OutOfDate_DTO list and a result-details object from the base class, and passes a
 * non-empty list to MapAndAddPayloads. MapAndAddPayload maps one record into a SaveAllergyDto
 * inside a PayloadContext. CreateAndAddPayloadFailure adds a context with no payload that is
 * marked locally rejected. Both paths key the entry on PatientHistoryUid and register it as a
 * transacted PatientHistory identifier. Coded allergens and reactions are translated from
 * code-system strings into CodeSystemType values.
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
public class SaveAllergy : PayloadsBaseWithLoopErrorHandling, IInteliChartPayloads, IServiceInstanceWithInstanceId
{
    /// <summary>
    /// Source of the VendorPracticeId placed on each payload.
    /// </summary>
    private readonly IVendorPracticeIdService _vendorPracticeIdService;

    public SaveAllergy(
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
        // Callers must pass an Allergy_OutOfDate_DTO. The as-cast yields null for any other type,
        // and the null-forgiving access below would then throw.
        var allergy = viewObject as Allergy_OutOfDate_DTO;

        var payloadContext = new PayloadContext(icProcessorDto)
        {
            MessageObjectId = allergy!.PatientHistoryUid,
            DiagnosticMessage = "Exception creating save DTO",
            Payload = null
        };
        // Registered the same way as in MapAndAddPayload, so success and failure entries carry the
        // same PatientHistory identifier.
        payloadContext.AddTransactedIdentifier(payloadContext.MessageName, "PatientHistory", allergy.PatientHistoryUid);
        // There is no payload on this path, so the context is rejected locally with the same text
        // used as its diagnostic message.
        payloadContext.SetLocalRejected("Exception creating save DTO");
        srd.PayloadContexts.Add(payloadContext);
    }

    public override void MapAndAddPayload<T>(IcProcessorDto icProcessorDto, IcDeleteProcessorDto icDeleteProcessorDto, InteliChartSendResultDetails srd, T viewObject)
    {
        var allergy = viewObject as Allergy_OutOfDate_DTO;

        // Provider and encounter ids are sent as null when the Guid is null or Guid.Empty.
        // VendorModifyDate is built by DateHelper.MostRecentToStandardFormat from both the history
        // and history-detail modification times.
        var payloadDto = new SaveAllergyDto
        {
            VendorAllergyId = allergy!.PatientHistoryUid.ToString(),
            VendorPersonId = allergy.PersonUid.ToString(),
            VendorPracticeId = _vendorPracticeIdService.VendorPracticeId(),
            VendorProviderId = allergy.ProviderUid == null || allergy.ProviderUid == Guid.Empty ? null : allergy.ProviderUid.ToString(),
            VendorEncounterId = allergy.VisitUid == null || allergy.VisitUid == Guid.Empty ? null : allergy.VisitUid.ToString(),
            SNOMEDAllergySourceTypeCtCode = allergy.SNOMEDAllergySourceTypeCtCode,
            SourceDescription = allergy.SourceDescription,
            AllergyCode = GetAllergyCode(allergy),
            AllergyReactionCode = GetAllergyReactionCode(allergy),
            ReactionDescription = allergy.ReactionDescription,
            OnsetDate = allergy.OnsetDate,
            EndDate = allergy.EndDate,
            ReportedDate = allergy.ReportedDate.StandardFormat(),
            IsActive = allergy.IsActive,
            IsDisplayed = allergy.IsDisplayed,
            AllergyStatus = allergy.AllergyStatus,
            VendorModifyDate = DateHelper.MostRecentToStandardFormat(allergy.AllergyHistoryLastModifiedDateTime, allergy.AllergyHistoryDetailLastModifiedDateTime)
        };

        // MessageObjectId and the transacted identifier both use PatientHistoryUid, matching the
        // failure path.
        var payloadContext = new PayloadContext(icProcessorDto)
        {
            MessageObjectId = allergy.PatientHistoryUid,
            DiagnosticMessage = CreateDiagnosticMessage(allergy),
            Payload = payloadDto
        };
        payloadContext.AddTransactedIdentifier(payloadContext.MessageName, "PatientHistory", allergy.PatientHistoryUid);
        srd.PayloadContexts.Add(payloadContext);
    }

    public override InteliChartSendResultDetails CreatePayloads(IcProcessorDto icProcessorDto)
    {
        // Item1 is the record list. Item2 is the result details, which are returned even when
        // nothing is out of date.
        var result = GetOutOfDateList<Allergy_OutOfDate_DTO>(icProcessorDto);

        var srd = result.Item2;
        var allergyList = result.Item1;
        // For a null or empty list, the result details are returned without this method adding any
        // payload context.
        if (allergyList == null || allergyList.Count == 0)
        {
            return srd;
        }

        // Null is passed for the delete-processor DTO, and neither override in this class reads
        // it.
        MapAndAddPayloads(icProcessorDto, null, srd, allergyList);
        return srd;
    }

    /// <summary>
    /// Example: code name "Peanut", source "peanut butter" and reaction "hives" with no reaction
    /// code give "&lt;patient text&gt;, Allergy(peanut butter - Peanut), Reaction(hives), Reported
    /// Date(...)". An empty code name drops the " - name" part.
    /// </summary>
    private static string CreateDiagnosticMessage(Allergy_OutOfDate_DTO allergy)
    {
        var text = $"{allergy.PatientDM()}," +
                    (!string.IsNullOrEmpty(allergy.AllergyCodeName) ? $" Allergy({allergy.SourceDescription} - {allergy.AllergyCodeName})," : $" Allergy({allergy.SourceDescription}),") +
                    (!string.IsNullOrEmpty(allergy.ReactionCodeName) ? $" Reaction({allergy.ReactionDescription} - {allergy.ReactionCodeName})," : $" Reaction({allergy.ReactionDescription}),") +
                    $" Reported Date({allergy.ReportedDate})";
        return text;
    }

    private SystemCodeDto? GetAllergyCode(Allergy_OutOfDate_DTO allergy)
    {
        // Both the name and the code-system string are required. If either is missing, no coded
        // allergen is sent.
        if (string.IsNullOrEmpty(allergy.AllergyCodeName) ||
            string.IsNullOrEmpty(allergy.AllergyCodeSystemType))
        {
            return null;
        }

        // A code-system string other than the three listed below leaves CodeSystemType at its
        // default, while Name is still sent.
        var ret = new SystemCodeDto
        {
            Name = allergy.AllergyCodeName
        };

        // note: have to use string compare since we do not have access to configured values in AllergyModule
        // 39 = CtSNOMED(this is SNOMED Description Id)
        // 50 = Drug Ingredient(this is the FDA Ingredient)
        // 13 = LOINC
        switch (allergy.AllergyCodeSystemType)
        {
            case "39":
                ret.CodeSystemType = CodeSystemType.SNOMED;
                break;
            case "50":
                ret.CodeSystemType = CodeSystemType.FDA;
                break;
            case "13":
                ret.CodeSystemType = CodeSystemType.LOINC;
                break;
        }

        return ret;
    }

    private SystemCodeDto? GetAllergyReactionCode(Allergy_OutOfDate_DTO allergy)
    {
        // Same rule as GetAllergyCode, but only SNOMED and LOINC are recognized for reactions. A
        // "50" falls through with CodeSystemType left unset.
        if (string.IsNullOrEmpty(allergy.ReactionCodeName) ||
            string.IsNullOrEmpty(allergy.ReactionCodeSystemType))
        {
            return null;
        }

        var ret = new SystemCodeDto
        {
            Name = allergy.ReactionCodeName
        };

        // note: have to use string compare since we do not have access to configured values in AllergyModule
        // 39 = CtSNOMED(this is SNOMED Description Id)
        // 13 = LOINC
        switch (allergy.ReactionCodeSystemType)
        {
            case "39":
                ret.CodeSystemType = CodeSystemType.SNOMED;
                break;
            case "13":
                ret.CodeSystemType = CodeSystemType.LOINC;
                break;
        }

        return ret;
    }
}
