/*
 * Builds InteliChart save messages for appointment status list entries that are reported as out of
 * date. CreatePayloads gets the list through the inherited GetOutOfDateList and passes it to the
 * inherited MapAndAddPayloads. MapAndAddPayload copies one entry into a SaveAppointmentStatusDto
 * and appends a PayloadContext to the shared send-result details. Unlike the appointment save,
 * mapping reads nothing from the database and needs only the entry and the practice id service.
 * CreateAndAddPayloadFailure appends a context that has no payload and is marked locally rejected,
 * keyed the same way as a mapped entry.
 */
using FrameworkBO.Server.InteliChart.Infrastructure;
using FrameworkBO.Server.InteliChart.Models;
using cyviRix.Prm.BusinessObject;
using System;
using System.Collections.Generic;
using System.Globalization;
using FrameworkBO.Server.InteliChart.Interfaces;
using cyviRix.FrameworkBO.ServerLogging.Interfaces;
using cyviRix.FrameworkBO.Interfaces;

namespace FrameworkBO.Server.InteliChart.Payloads
{
    public class SaveAppointmentStatus : PayloadsBaseWithLoopErrorHandling, IInteliChartPayloads
    {
        private readonly IVendorPracticeIdService _vendorPracticeIdService;

        public SaveAppointmentStatus(
            IAppServerDbContext dbContextProvider,
            IPayloadBaseService payloadBaseService,
            IInteliChartLogger logger,
            IVendorPracticeIdService vendorPracticeIdService,
            IInteliChartIcMessageLogger inteliChartIcMessageLogger)
            : base(dbContextProvider, payloadBaseService, logger, inteliChartIcMessageLogger)
        {
            _vendorPracticeIdService = vendorPracticeIdService;
        }

        public override void CreateAndAddPayloadFailure<T>(IcProcessorDto icProcessorDto, IcDeleteProcessorDto icDeleteProcessorDto, InteliChartSendResultDetails srd, T viewObject)
        {
            // viewObject must be an AppointmentStatus_OutOfDate_DTO, because the as cast gives
            // null for any other type and the next property read then throws.
            var appointmentStatus = viewObject as AppointmentStatus_OutOfDate_DTO;

            var payloadContext = new PayloadContext(icProcessorDto)
            {
                MessageObjectId = appointmentStatus.VendorAppointmentStatusId,
                DiagnosticMessage = "Exception creating save DTO",
                Payload = null
            };
            // Uses the type "ListAppointmentStatus" and the raw status id, the same as the mapped
            // case.
            payloadContext.AddTransactedIdentifier(payloadContext.MessageName, "ListAppointmentStatus", appointmentStatus.VendorAppointmentStatusId);
            payloadContext.SetLocalRejected("Exception creating save DTO");

            srd.PayloadContexts.Add(payloadContext);

        }

        public override void MapAndAddPayload<T>(IcProcessorDto icProcessorDto, IcDeleteProcessorDto icDeleteProcessorDto, InteliChartSendResultDetails srd, T viewObject)
        {
            var appointmentStatus = viewObject as AppointmentStatus_OutOfDate_DTO;


            // Name fills both Name and Description, so the two always carry the same text.
            // VendorPracticeId comes from the service, not from the entry. VendorModifyDate is
            // formatted with the invariant culture so its text does not change with the server's
            // culture settings.
            var dto = new SaveAppointmentStatusDto
            {

                VendorAppointmentStatusId = appointmentStatus.VendorAppointmentStatusId.ToString(),

                Name = appointmentStatus.Name,

                VendorPracticeId = _vendorPracticeIdService.VendorPracticeId(),
                VendorModifyDate = appointmentStatus.VendorModifyDate.ToString(CultureInfo.InvariantCulture),
                Description = appointmentStatus.Name,
            };


            // MessageObjectId keeps the status id unconverted, while the payload carries its
            // string form.
            var payloadContext = new PayloadContext(icProcessorDto)
            {
                MessageObjectId = appointmentStatus.VendorAppointmentStatusId,
                DiagnosticMessage = CreateDiagnosticMessage(appointmentStatus),
                Payload = dto
            };
            payloadContext.AddTransactedIdentifier(payloadContext.MessageName, "ListAppointmentStatus", appointmentStatus.VendorAppointmentStatusId);

            srd.PayloadContexts.Add(payloadContext);
        }

        public override InteliChartSendResultDetails CreatePayloads(IcProcessorDto icProcessorDto)
        {
            //Get a list of outofdate appointmentstatuses
            (List<AppointmentStatus_OutOfDate_DTO> appointmentStatusList, InteliChartSendResultDetails srd) = GetOutOfDateList<AppointmentStatus_OutOfDate_DTO>(icProcessorDto);
            // A null or empty list returns the details from GetOutOfDateList unchanged. The delete
            // DTO is null because only saves are built here.
            if (appointmentStatusList == null || appointmentStatusList.Count == 0)
            {
                return srd;
            }

            MapAndAddPayloads<AppointmentStatus_OutOfDate_DTO>(icProcessorDto, null, srd, appointmentStatusList);

            return srd;
        }

        /// <summary>
        /// The practice id shown here is the entry's own VendorPracticeId, not the service value
        /// sent in the payload, for example "Appointment: Arrived, Appointment ID: 7, Practice ID:
        /// 12".
        /// </summary>
        private static string CreateDiagnosticMessage(AppointmentStatus_OutOfDate_DTO appointmentStatus)
        {
            return $"Appointment: {appointmentStatus.Name}, Appointment ID: {appointmentStatus.VendorAppointmentStatusId}, Practice ID: {appointmentStatus.VendorPracticeId}";
        }
    }
}
