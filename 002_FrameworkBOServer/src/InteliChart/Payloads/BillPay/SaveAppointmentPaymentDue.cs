/*
 * Builds outbound payloads that schedule a payment-due amount for each appointment whose due
 * amounts are out of date. CreatePayloads asks the base class for the out-of-date appointment list
 * and, when it has items, hands it to the base MapAndAddPayloads. The MapAndAddPayload override
 * turns one appointment into an AppointmentPaymentDueDto wrapped in a PayloadContext.
 * CreateAndAddPayloadFailure records a locally rejected context that carries no payload. Every
 * context is tagged with the vendor appointment id and appended to the shared
 * InteliChartSendResultDetails, which CreatePayloads returns.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;
using FrameworkBO.Server.InteliChart.Infrastructure;
using FrameworkBO.Server.InteliChart.Interfaces;
using FrameworkBO.Server.InteliChart.Models;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.ServerLogging.Interfaces;

namespace FrameworkBO.Server.InteliChart.Payloads.BillPay
{
    [ServiceInstance(ServiceID = "FrameworkBO.Server.InteliChart.Payloads.BillPay.SaveAppointmentPaymentDue", ServiceVersion = "1.0", ServiceName = "SaveAppointmentPaymentDue", ServiceDescription = "Service to Schedule a payment DUE to be sent for a given Appointment")]
    public class SaveAppointmentPaymentDue : BillPayPayloadsBase, IInteliChartPayloads
    {
        private readonly IVendorPracticeIdService _vendorPracticeIdService;

        public SaveAppointmentPaymentDue(IVendorPracticeIdService vendorPracticeIdService, IPayloadBaseService payloadBaseService, IInteliChartLogger logger, IAppServerDbContext dbContextProvider, FrameworkBO.Server.Interfaces.Caching.IProductParameterCache cache, IInteliChartIcMessageLogger inteliChartIcMessageLogger)
            : base(dbContextProvider, payloadBaseService, logger, cache, inteliChartIcMessageLogger)
        {
            _vendorPracticeIdService = vendorPracticeIdService;
        }

        /// <summary>
        /// Records an appointment whose save DTO could not be built. The context keeps the
        /// appointment id for tracing, has a null payload and is marked rejected locally, so srd
        /// still lists the appointment.
        /// </summary>
        public override void CreateAndAddPayloadFailure<T>(IcProcessorDto icProcessorDto, IcDeleteProcessorDto icDeleteProcessorDto, InteliChartSendResultDetails srd, T viewObject)
        {
            // viewObject must be an AppointmentPaymentDueOutOfDateDto. Any other type makes the
            // 'as' cast yield null, and the property read below then throws
            // NullReferenceException.
            var appointmentDto = viewObject as AppointmentPaymentDueOutOfDateDto;

            var payloadContext = new PayloadContext(icProcessorDto)
            {
                MessageObjectId = appointmentDto.VendorAppointmentId,
                DiagnosticMessage = "Exception creating save DTO",
                Payload = null
            };
            // Registers the appointment under the message name with type "Appointment".
            // MapAndAddPayload uses the same key, so failed and successful contexts are identified
            // alike.
            payloadContext.AddTransactedIdentifier(
                payloadContext.MessageName, "Appointment", appointmentDto.VendorAppointmentId);
            payloadContext.SetLocalRejected("Exception creating save DTO");
            srd.PayloadContexts.Add(payloadContext);
        }

        /// <summary>
        /// Copies the amounts and merchant settings from the out-of-date row into the outbound DTO
        /// and adds one context per appointment to srd.
        /// </summary>
        public override void MapAndAddPayload<T>(IcProcessorDto icProcessorDto, IcDeleteProcessorDto icDeleteProcessorDto, InteliChartSendResultDetails srd, T viewObject)
        {
            var appointmentDto = viewObject as AppointmentPaymentDueOutOfDateDto;

            var payload = new AppointmentPaymentDueDto
            {
                VendorAppointmentId = appointmentDto.VendorAppointmentId,
                AccountNumber = appointmentDto.AccountNumber,
                BalanceDue = appointmentDto.BalanceDue,
                CopayDue = appointmentDto.CopayDue,
                MinimumPayment = appointmentDto.MinimumPayment,
                Merchant = appointmentDto.Merchant,
                AllocationSetName = appointmentDto.AllocationSetName,
                ShouldMatchCopayCptCodes = appointmentDto.ShouldMatchCopayCptCodes,
                MerchantCode1 = GetEasyPayAuthenticateAccountCode(),
                MerchantCode3 = GetEasyPayWebWidgetMerchId()
            };

            var payloadContext = new PayloadContext(icProcessorDto)
            {
                MessageObjectId = appointmentDto.VendorAppointmentId,
                DiagnosticMessage = CreateDiagnosticMessage(appointmentDto),
                Payload = payload
            };
            payloadContext.AddTransactedIdentifier(
                payloadContext.MessageName, "Appointment", appointmentDto.VendorAppointmentId);
            srd.PayloadContexts.Add(payloadContext);
        }

        public override InteliChartSendResultDetails CreatePayloads(IcProcessorDto icProcessorDto)
        {
            // create a list of any appointments that have had their due amounts for the balance reassigned.
            // These amounts can include copays, copayoop, and the minimum payment.
            var (balances, srd) = GetOutOfDateList<AppointmentPaymentDueOutOfDateDto>(icProcessorDto);
            // A null list and an empty list both end here, returning the result details from
            // GetOutOfDateList with no payloads added.
            if (balances == null || balances.Count == 0)
            {
                return srd;
            }

            MapAndAddPayloads(icProcessorDto, null, srd, balances);
            return srd;

        }

        /// <summary>
        /// Builds the diagnostic text stored on the context from the appointment uid, responsible
        /// party uid, copay and balance.
        /// </summary>
        private string CreateDiagnosticMessage(AppointmentPaymentDueOutOfDateDto balance)
        {
            return $"AppointmentUid({balance.VendorAppointmentId}) AccountResponsiblePartyUid({balance.AccountResponsiblePartyUid} Copay({balance.CopayDue}) Balance({balance.BalanceDue})";
        }

    }
}
