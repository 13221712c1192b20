/*
 * Builds InteliChart save messages for appointments that are reported as out of date.
 * CreatePayloads gets the out-of-date list through the inherited GetOutOfDateList and passes it to
 * the inherited MapAndAddPayloads. MapAndAddPayload turns one record into a SaveAppointmentDto and
 * appends a PayloadContext to the shared send-result details; start and end times come from the
 * stored Appointment, and all other fields come from the record. CreateAndAddPayloadFailure
 * appends a context for the same appointment that has no payload and is marked locally rejected,
 * so a record that could not be mapped still shows up in the results.
 */
using FrameworkBO.Server.InteliChart.Infrastructure;
using FrameworkBO.Server.InteliChart.Models;
using cyviRix.Prm.BusinessObject;
using System;
using System.Collections.Generic;
using Neo.Framework;
using FrameworkBO.Server.InteliChart.Interfaces;
using cyviRix.FrameworkBO.ServerLogging.Interfaces;
using cyviRix.FrameworkBO.Interfaces;
using FrameworkBO.Server.InteliChart.Extensions;

namespace FrameworkBO.Server.InteliChart.Payloads
{
    public class SaveAppointment : PayloadsBaseWithLoopErrorHandling, IInteliChartPayloads
    {
        /// <summary>
        /// Supplies the VendorPracticeId placed in each mapped payload.
        /// </summary>
        private readonly IVendorPracticeIdService _vendorPracticeIdService;

        public SaveAppointment(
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
            // viewObject must be an Appointment_OutOfDate_DTO, because the as cast gives null for
            // any other type and the next property read then throws.
            var appointment = viewObject as Appointment_OutOfDate_DTO;
            var payloadContext = new PayloadContext(icProcessorDto)
            {
                MessageObjectId = appointment.AppointmentUid,
                DiagnosticMessage = "Exception creating save DTO",
                Payload = null
            };
            // Makes the same identifier call as MapAndAddPayload, so a rejected appointment is
            // identified the same way as a mapped one.
            payloadContext.AddTransactedIdentifier(payloadContext.MessageName, "Appointment", appointment.AppointmentUid);
            payloadContext.SetLocalRejected("Exception creating save DTO");

            srd.PayloadContexts.Add(payloadContext);

        }

        public override void MapAndAddPayload<T>(IcProcessorDto icProcessorDto, IcDeleteProcessorDto icDeleteProcessorDto, InteliChartSendResultDetails srd, T viewObject)
        {
            var appointment = viewObject as Appointment_OutOfDate_DTO;

            // The object context is disposed at the end of this block, so every read of the stored
            // appointment has to happen inside it.
            using (var objectContext = _dbContextProvider.GetDefaultObjectContext(TraceLocationService.TraceLocation()))
            {
                AppointmentFactory pf = new AppointmentFactory(objectContext);
                // The stored appointment is looked up by uid only to read its StartDateTime and
                // EndDateTime.
                Appointment appointmentFromFactory = pf.FindFirst("AppointmentUid = {0}", appointment.AppointmentUid);

                // A null AppointmentTypeUid falls back to
                // SaveAppointmentReason.NotSpecifiedAppointmentTypeUid, so the reason id is always
                // filled. All three dates are formatted through DateHelper.StandardFormat.
                var dto = new SaveAppointmentDto
                {

                    VendorAppointmentId = appointment.AppointmentUid.ToString(),

                    StartDate = DateHelper.StandardFormat(appointmentFromFactory.StartDateTime),

                    EndDate = DateHelper.StandardFormat(appointmentFromFactory.EndDateTime),

                    VendorPersonId = appointment.PersonUid.ToString(),

                    VendorPracticeId = _vendorPracticeIdService.VendorPracticeId(),
                    #region Seed Fix
                    IsCancelled = appointment.IsCanceledStatus,
                    #endregion

                    VendorLocationId = appointment.ServiceSiteUid.ToString(),

                    VendorProviderId = appointment.ProviderUid.ToString(),
                    #region Seed Changes

                    VendorAppointmentReasonId = appointment.AppointmentTypeUid?.ToString()  ?? SaveAppointmentReason.NotSpecifiedAppointmentTypeUid.ToString(),
                    #endregion
                    VendorModifyDate = DateHelper.StandardFormat(appointment.LastModifiedDate)
                };

                // The appointment's calendar is sent as its only resource id.
                dto.VendorAppointmentResourceIds.Add(appointment.CalendarUid.ToString());

                // Without a status uid, VendorAppointmentStatusId is not assigned here at all,
                // rather than being set to an empty string.
                if (appointment.AppointmentStatusUid.HasValue)
                {
                    dto.VendorAppointmentStatusId = appointment.AppointmentStatusUid.ToString();
                }

                var payloadContext = new PayloadContext(icProcessorDto)
                {
                    MessageObjectId = appointment.AppointmentUid,
                    DiagnosticMessage = CreateDiagnosticMessage(appointment),
                    Payload = dto
                };
                // Records the appointment under the message name with the type "Appointment" and
                // its uid.
                payloadContext.AddTransactedIdentifier(payloadContext.MessageName, "Appointment", appointment.AppointmentUid);

                srd.PayloadContexts.Add(payloadContext);
            }
        }

        /// <summary>
        /// A null or empty list returns the details from GetOutOfDateList with nothing added. The
        /// delete DTO is passed as null because this path only saves.
        /// </summary>
        public override InteliChartSendResultDetails CreatePayloads(IcProcessorDto icProcessorDto)
        {
            //Get a list of outofdate appointments
            (List<Appointment_OutOfDate_DTO> appointmentList, InteliChartSendResultDetails srd) = GetOutOfDateList<Appointment_OutOfDate_DTO>(icProcessorDto);
            if (appointmentList == null || appointmentList.Count == 0)
            {
                return srd;
            }

            MapAndAddPayloads<Appointment_OutOfDate_DTO>(icProcessorDto, null, srd, appointmentList);

            return srd;
        }

        /// <summary>
        /// The PatientDM text is joined directly in front of "Provider(", giving for example
        /// "...Provider(Last, First), AppointmentUid(&lt;uid&gt;)".
        /// </summary>
        private static string CreateDiagnosticMessage(Appointment_OutOfDate_DTO appointment)
        {
            return $"{appointment.PatientDM()}" +
                $"Provider({appointment.ProviderLastName}, {appointment.ProviderFirstName}), AppointmentUid({appointment.AppointmentUid})";
        }
    }
}
