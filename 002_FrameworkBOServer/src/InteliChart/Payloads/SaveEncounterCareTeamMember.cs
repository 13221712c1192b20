/*
 * Maps out-of-date visit-provider rows into SaveEncounterCareTeamMemberDto payload contexts for
 * the InteliChart send result. CreatePayloads loads the rows through GetOutOfDateList and passes
 * them to MapAndAddPayloads. MapAndAddPayload builds the DTO and tags the context with both a
 * Provider and a Visit transacted identifier. CreateAndAddPayloadFailure instead records a
 * rejected context with no payload, tagged only with Visit. Both paths use VisitUid as
 * MessageObjectId.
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
    public class SaveEncounterCareTeamMember : PayloadsBaseWithLoopErrorHandling, IInteliChartPayloads, IServiceInstanceWithInstanceId
    {
        private readonly IVendorPracticeIdService _vendorPracticeIdService;

        public SaveEncounterCareTeamMember(IAppServerDbContext dbContextProvider, IPayloadBaseService payloadBaseService, IInteliChartLogger logger, IVendorPracticeIdService vendorPracticeIdService, IInteliChartIcMessageLogger inteliChartIcMessageLogger)
            :base(dbContextProvider, payloadBaseService, logger, inteliChartIcMessageLogger)
        {
            _vendorPracticeIdService = vendorPracticeIdService;
        }

        public override void CreateAndAddPayloadFailure<T>(IcProcessorDto icProcessorDto, IcDeleteProcessorDto icDeleteProcessorDto, InteliChartSendResultDetails srd, T viewObject)
        {
            // viewObject must be a Visit_Provider_OutOfDate_DTO; with any other type the cast
            // gives null and reading VisitUid throws NullReferenceException.
            var visitProviderOutOfDate = viewObject as Visit_Provider_OutOfDate_DTO;

            var payloadContext = new PayloadContext(icProcessorDto)
            {
                MessageObjectId = visitProviderOutOfDate.VisitUid,
                DiagnosticMessage = "Exception creating save DTO",
                Payload = null
            };

            // Only the Visit identifier is recorded on failure, whereas the success path records
            // Provider as well.
            payloadContext.AddTransactedIdentifier(payloadContext.MessageName, "Visit", visitProviderOutOfDate.VisitUid);
            payloadContext.SetLocalRejected("Exception creating save DTO");

            srd.PayloadContexts.Add(payloadContext);
        }

        public override void MapAndAddPayload<T>(IcProcessorDto icProcessorDto, IcDeleteProcessorDto icDeleteProcessorDto, InteliChartSendResultDetails srd, T viewObject)
        {
            // The same type requirement holds here: a non-matching viewObject gives null and fails
            // on the first property read.
            var visitProvider = viewObject as Visit_Provider_OutOfDate_DTO;

            // VendorEncounterCareTeamId and FunctionCode pass through from the row unchanged, and
            // the Uid fields are converted with ToString. The provider-person, provider and visit
            // modification dates are all given to DateHelper.MostRecentToStandardFormat to produce
            // the single VendorModifyDate.
            var payloadDto = new SaveEncounterCareTeamMemberDto
            {
                VendorPracticeId = _vendorPracticeIdService.VendorPracticeId(),
                VendorEncounterId = visitProvider.VisitUid.ToString(),
                VendorProviderId = visitProvider.ProviderUid.ToString(),
                VendorEncounterCareTeamId = visitProvider.VendorEncounterCareTeamId,
                VendorLocationId = visitProvider.ServiceSiteUid.ToString(),
                
                FunctionCode = visitProvider.FunctionCode,
                VendorModifyDate = DateHelper.MostRecentToStandardFormat(
                    visitProvider.ProviderPersonLastModifiedDate,
                    visitProvider.ProviderLastModifiedDate,
                    visitProvider.VisitLastModifiedDate)
            };

            // MessageObjectId is the visit and not the provider, so the Provider transacted
            // identifier added below is what links this context to its provider row.
            var payloadContext = new PayloadContext(icProcessorDto)
            {
                MessageObjectId = visitProvider.VisitUid,
                DiagnosticMessage = CreateDiagnosticMessage(visitProvider),
                Payload = payloadDto
            };

            payloadContext.AddTransactedIdentifier(payloadContext.MessageName, "Provider", visitProvider.ProviderUid);
            // Provider is added before Visit, so each context carries both keys for the same
            // MessageName.
            payloadContext.AddTransactedIdentifier(payloadContext.MessageName, "Visit", visitProvider.VisitUid);

            srd.PayloadContexts.Add(payloadContext);
        }

        public override InteliChartSendResultDetails CreatePayloads(IcProcessorDto icProcessorDto)
        {
            var (visiList, srd) = GetOutOfDateList<Visit_Provider_OutOfDate_DTO>(icProcessorDto);

            // For a null or empty list, srd is returned as GetOutOfDateList produced it, with no
            // contexts added here.
            if (visiList == null || visiList.Count == 0)
            {
                return srd;
            }

            MapAndAddPayloads(icProcessorDto, null, srd, visiList);

            return srd;
        }

        private static string CreateDiagnosticMessage(Visit_Provider_OutOfDate_DTO encounterCareTeamMember)
        {
            // Produces text such as "Encounter on <date>, Provider(Last, First), Provider
            // Function: <code>, Patient(Id:7, Name:Last, First), VisitId(42) ", including the
            // trailing space.
            return $"Encounter on {encounterCareTeamMember.EncounterDate}, " +
                $"Provider({encounterCareTeamMember.ProviderLastName}, {encounterCareTeamMember.ProviderFirstName}), " + 
                $"Provider Function: {encounterCareTeamMember.FunctionCode}, " +
                $"Patient(Id:{encounterCareTeamMember.PatientExternalId}, Name:{encounterCareTeamMember.PatientLastName}, {encounterCareTeamMember.PatientFirstName}), " + 
                $"VisitId({encounterCareTeamMember.VisitUid}) ";
        }
    }
}
