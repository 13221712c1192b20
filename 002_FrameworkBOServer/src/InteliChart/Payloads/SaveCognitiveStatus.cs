/*
 * Turns out-of-date cognitive-status history rows into SaveCognitiveStatusDto payload contexts and
 * adds them to an InteliChart send result. CreatePayloads gets the rows and the result object from
 * the base class's GetOutOfDateList and passes them to MapAndAddPayloads. The two overrides below
 * each append one context to srd.PayloadContexts: MapAndAddPayload adds a mapped context, and
 * CreateAndAddPayloadFailure adds a rejected one with no payload. Both paths key the context by
 * PatientHistoryDetailUid, both as MessageObjectId and as a PatientHistoryDetail transacted
 * identifier.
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
    public class SaveCognitiveStatus : PayloadsBaseWithLoopErrorHandling, IInteliChartPayloads, IServiceInstanceWithInstanceId
    {
        /// <summary>
        /// Supplies the practice identifier stamped on each mapped payload; it is the only
        /// dependency kept here beyond those handed to the base constructor.
        /// </summary>
        private readonly IVendorPracticeIdService _vendorPracticeIdService;

        public SaveCognitiveStatus(IAppServerDbContext dbContextProvider, IPayloadBaseService payloadBaseService, IInteliChartLogger logger, IVendorPracticeIdService vendorPracticeIdService, IInteliChartIcMessageLogger inteliChartIcMessageLogger)
            :base(dbContextProvider, payloadBaseService, logger, inteliChartIcMessageLogger)
        {
            _vendorPracticeIdService = vendorPracticeIdService;
        }

        /// <summary>
        /// Builds a placeholder for a row that could not be mapped: it has no payload and a fixed
        /// diagnostic text, and it is marked locally rejected before being added to srd.
        /// </summary>
        public override void CreateAndAddPayloadFailure<T>(IcProcessorDto icProcessorDto, IcDeleteProcessorDto icDeleteProcessorDto, InteliChartSendResultDetails srd, T viewObject)
        {
            var cognitiveStatus = viewObject as Cognitive_Status_OutOfDate_DTO;

            var payloadContext = new PayloadContext(icProcessorDto)
            {
                MessageObjectId = cognitiveStatus.PatientHistoryDetailUid,
                DiagnosticMessage = "Exception creating save DTO",
                Payload = null
            };

            // Uses the same identifier as the success path, so a rejected row and a mapped row for
            // the same detail are keyed alike.
            payloadContext.AddTransactedIdentifier(payloadContext.MessageName, "PatientHistoryDetail", cognitiveStatus.PatientHistoryDetailUid);
            payloadContext.SetLocalRejected("Exception creating save DTO");

            srd.PayloadContexts.Add(payloadContext);
        }

        public override void MapAndAddPayload<T>(IcProcessorDto icProcessorDto, IcDeleteProcessorDto icDeleteProcessorDto, InteliChartSendResultDetails srd, T viewObject)
        {
            // viewObject must be a Cognitive_Status_OutOfDate_DTO; with any other type the as-cast
            // gives null and the first property read throws NullReferenceException.
            var cognitiveStatus = viewObject as Cognitive_Status_OutOfDate_DTO;

            // Start and end dates go through StandardFormatOrDefault, while the modify date uses
            // plain StandardFormat; the condition text comes from term, and the SNOMED code
            // carries the answer concept ID in Name.
            var payloadDto = new SaveCognitiveStatusDto
            {
                VendorPracticeId = _vendorPracticeIdService.VendorPracticeId(),
                VendorEncounterId = cognitiveStatus.VisitUid.ToString(),
                EffectiveTime = DateHelper.StandardFormatOrDefault(cognitiveStatus.ActiveDate),
                EndDate = DateHelper.StandardFormatOrDefault(cognitiveStatus.InactiveDate),
                VendorModifyDate = DateHelper.StandardFormat(cognitiveStatus.LastModifiedDate),
                Condition = cognitiveStatus.term,
                ConditionCode = new SystemCodeDto
                {
                    Name = cognitiveStatus.AnswerSnomedConceptID,
                    CodeSystemType = CodeSystemType.SNOMED
                },
                VendorPersonId = cognitiveStatus.PersonUid.ToString(),
                VendorCognitiveStatusId = cognitiveStatus.PatientHistoryDetailUid.ToString()
            };

            var payloadContext = new PayloadContext(icProcessorDto)
            {
                MessageObjectId = cognitiveStatus.PatientHistoryDetailUid,
                DiagnosticMessage = CreateDiagnosticMessage(cognitiveStatus),
                Payload = payloadDto
            };

            payloadContext.AddTransactedIdentifier(payloadContext.MessageName, "PatientHistoryDetail", cognitiveStatus.PatientHistoryDetailUid);

            srd.PayloadContexts.Add(payloadContext);
        }

        public override InteliChartSendResultDetails CreatePayloads(IcProcessorDto icProcessorDto)
        {
            var (progressNotesList, srd) = GetOutOfDateList<Cognitive_Status_OutOfDate_DTO>(icProcessorDto);

            // For a null or empty list, srd is returned as GetOutOfDateList produced it, and this
            // class adds no contexts.
            if (progressNotesList == null || progressNotesList.Count == 0)
            {
                return srd;
            }

            MapAndAddPayloads(icProcessorDto, null, srd, progressNotesList);

            return srd;
        }

        private static string CreateDiagnosticMessage(Cognitive_Status_OutOfDate_DTO cognitiveStatus)
        {
            // Produces text such as "<patient text>, Provider(Last, First),
            // PatientHistoryDetailUid(42)", where the patient part comes from the PatientDM
            // extension.
            return $"{cognitiveStatus.PatientDM()}," + $" Provider({cognitiveStatus.ProviderLastName}, {cognitiveStatus.ProviderFirstName})," +
                                                      $" PatientHistoryDetailUid({cognitiveStatus.PatientHistoryDetailUid})";
        }
    }
}
