/*
 * Builds outgoing delete-person payloads for out-of-date patient records and collects them into a
 * send-result object. CreatePayloads gets the out-of-date list and the result object from the base
 * class, then hands the list to the base mapping loop. The two overrides add either a sendable
 * delete payload or a locally rejected entry with no payload. Both kinds are keyed by the person's
 * Uid and tagged with the same "SavePerson"/"Patient" transacted identifier.
 */
using FrameworkBO.Server.InteliChart.Infrastructure;
using FrameworkBO.Server.InteliChart.Interfaces;
using FrameworkBO.Server.InteliChart.Models;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.ServerLogging.Interfaces;
using cyviRix.Prm.BusinessObject;
using Neo.Extensions;

namespace FrameworkBO.Server.InteliChart.Payloads
{
    public class DeletePerson : PayloadsBaseWithLoopErrorHandling
    {
        public DeletePerson(IAppServerDbContext dbContextProvider,
            IPayloadBaseService payloadBaseService,
            IInteliChartLogger logger,
            IInteliChartIcMessageLogger inteliChartIcMessageLogger)
            : base(dbContextProvider, payloadBaseService, logger, inteliChartIcMessageLogger)
        {
        }

        public override void CreateAndAddPayloadFailure<T>(IcProcessorDto icProcessorDto,
                                                           IcDeleteProcessorDto icDeleteProcessorDto,
                                                           InteliChartSendResultDetails srd,
                                                           T viewObject)
        {
            // The as-cast gives null for any other view type, so callers must pass a
            // Patient_Delete_OutOfDate_DTO or the next line's PersonUid read fails.
            var delete = viewObject as Patient_Delete_OutOfDate_DTO;

            var payloadContext = new PayloadContext(icProcessorDto)
            {
                MessageObjectId = delete.PersonUid,
                DiagnosticMessage = "Exception creating save DTO",
                Payload = null
            };

            payloadContext.AddTransactedIdentifier(transactingTypeId: "SavePerson",
                retransactSqlLogicalName: "Patient",
                retransactObjectId: delete.PersonUid);

            // The payload stays null and the context is rejected locally, using the same text as
            // the diagnostic message.
            payloadContext.SetLocalRejected("Exception creating save DTO");

            srd.PayloadContexts.Add(payloadContext);
        }

        public override void MapAndAddPayload<T>(IcProcessorDto icProcessorDto,
                                                 IcDeleteProcessorDto icDeleteProcessorDto,
                                                 InteliChartSendResultDetails srd,
                                                 T viewObject)
        {
            var delete = viewObject as Patient_Delete_OutOfDate_DTO;

            // The object context lives only for this payload and is used only for the patient-name
            // lookup in the diagnostic.
            using (var objectContext = _dbContextProvider.GetDefaultObjectContext(TraceLocationService.TraceLocation()))
            {
                var deleteDto = new DeletePersonDto
                {
                    VendorPersonId = delete.PersonUid.ToString()
                };

                var payloadContext = new PayloadContext(icProcessorDto)
                {
                    MessageObjectId = delete.PersonUid,
                    DiagnosticMessage = CreateDiagnosticMessage(objectContext, delete),
                    Payload = deleteDto,
                    DeleteIcTransacted = true,
                };

                payloadContext.AddTransactedIdentifier(transactingTypeId: "SavePerson",
                    retransactSqlLogicalName: "Patient",
                    retransactObjectId: delete.PersonUid);

                srd.PayloadContexts.Add(payloadContext);
            }
        }

        public override InteliChartSendResultDetails CreatePayloads(IcProcessorDto icProcessorDto)
        {
            var (deleteList, srd) = GetOutOfDateList<Patient_Delete_OutOfDate_DTO>(icProcessorDto);

            // A null or empty list returns the result object with no payloads added.
            if ((deleteList == null || deleteList.Count == 0))
                return srd;

            // default stands in for the delete-processor DTO; neither override here reads that
            // argument.
            MapAndAddPayloads<Patient_Delete_OutOfDate_DTO>(icProcessorDto, default, srd, deleteList);

            return srd;
        }

        private static string CreateDiagnosticMessage(Neo.Core.ObjectContext objectContext, Patient_Delete_OutOfDate_DTO patientDelete)
        {
            // A missing Person gives a message such as "DeletePerson Id:(x) Patient Name:(Patient
            // Name Not Found)".
            string patientName = objectContext.GetObject<Person>(patientDelete.PersonUid)?.Name ?? "Patient Name Not Found";
            return $"DeletePerson Id:({patientDelete.PersonUid}) Patient Name:({patientName})";
        }
    }
}
