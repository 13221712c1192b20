/*
 * Polls for intake payments and posts each one against its appointment through
 * IInteliChartPaymentService. For every payment in a successful reply, ProcessUpdate takes one of
 * two paths. On failure it reports a polling error and sends a text notification to a recipient
 * group read from the product parameter cache. On success it queues a
 * SaveIntakeVendorPaymentAppliedDate billing request carrying the deposit, responsible party,
 * applied date and visit from the payment result. A failed reply is reported through
 * PollingErrorInResponse, and exceptions are logged without being rethrown.
 */
using System;
using System.Collections.Generic;
using AppService.Core.BusinessObjects.Extensions;
using AppService.Frameworks.Validation;
using FrameworkBO.Server.Caching;
using FrameworkBO.Server.InteliChart.Interfaces;
using FrameworkBO.Server.InteliChart.Models;
using FrameworkBO.Server.Interfaces;
using FrameworkBO.Server.Interfaces.Caching;
using FrameworkBO.Server.Interfaces.InteliChart;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.Interfaces.Messages;
using cyviRix.FrameworkBO.ServerLogging.Interfaces;
using cyviRix.Prm.BusinessObject;
using Newtonsoft.Json;
using FrameworkBO.Server.InteliChart.Infrastructure;

namespace FrameworkBO.Server.InteliChart.PayloadsPolling
{
    [ServiceInstance(ServiceID = "FrameworkBO.Server.InteliChart.PayloadsPolling.PollIntakeTransactionInfo", ServiceVersion = "1.0",
        ServiceName = "PollIntakeTransactionInfo", ServiceDescription = "Service to poll InteliChart for Payments.")]
    public class PollIntakeTransactionInfo : InteliChartPollingProcessorBase, IInteliChartPollingProcessor
    {
        private readonly IInteliChartPaymentService _paymentService;
        private readonly IIcBillingRequestQueueService _billingRequestQueueService;
        private readonly IProductParameterCache _cache;
        private readonly ISystemNotificationCreator _systemNotificationCreator;

        public PollIntakeTransactionInfo(IAppServerDbContext dbContextProvider, IInteliChartPaymentService paymentService, IInteliChartLogger logger,
            IIcBillingRequestQueueService billingRequestQueueService, IProductParameterCache cache, ISystemNotificationCreator systemNotificationCreator) : base(dbContextProvider, logger, null)
        {
            _paymentService = paymentService;
            _billingRequestQueueService = billingRequestQueueService;
            _cache = cache;
            _systemNotificationCreator = systemNotificationCreator;
        }

        public override void ProcessSuccessPollResult(PayloadContext payloadContext)
        {
            try
            {
                var response = ConvertToDto<PollIntakeTransactionInfoResponseDto>(payloadContext.RawReturn);

                if (response.Success)
                {
                    // Payments are handled one at a time. An exception in one ends the loop and is
                    // caught below, so the rest of the reply is not processed.
                    foreach (var intakePayment in response.IntakePayments)
                    {
                        ProcessUpdate(payloadContext, intakePayment);
                    }
                }
                else
                {
                    PollingErrorInResponse(payloadContext, response.ErrorMessage);
                }
            }
            catch (Exception e)
            {
                Logger.Instance().Error($"{InstanceId} ProcessSuccessPollErrorResult Error", e);
            }
        }

        public void ProcessUpdate(PayloadContext payloadContext, IntakeTransactionInfoDto intakePayment)
        {
            // This call does the payment work; the rest of the method only reports its outcome or
            // queues the follow-up request.
            CommandResult<CreatePaymentResponse> result = _paymentService.ProcessPaymentForAppointment(intakePayment);

            if (result.IsFailure)
            {
                // Example: VendorPaymentId 123 with the error description "Account not found"
                // gives "VendorPaymentId: 123 Account not found".
                string errorMessage = "VendorPaymentId: " + intakePayment.VendorPaymentId + " " + result.GetErrorDescription();
                PollingErrorInResponse(payloadContext, errorMessage);

                // The recipient group comes from the InteliChart.BillPay.ErrorMessage.Recipients
                // parameter, with the default-value table and the billers user group passed to the
                // lookup.
                Guid sendToGuid = _cache.GetGuidValue("InteliChart.BillPay.ErrorMessage.Recipients",
                    IcDefaultProductParameterValues.Values, SystemGuid.USERGROUP_BILLERS);

                // A short-lived context is opened only to create and save the notification.
                using (var objectContext = DbContextProvider.GetDefaultObjectContext(nameof(PollPatientPayments)))
                {
                    var toIds = new List<Guid> { sendToGuid };
                    _systemNotificationCreator.CreateTextNotification(objectContext, SystemGuid.SystemNotificationPortalPaymentErrorMessageSubType,
                        toIds, "PollPatientPayments error", errorMessage);
                    objectContext.SaveChanges();
                }

                // Returning here means no billing request is queued for a failed payment.
                return;
            }

            // Built only from a successful result. Result is read without a null check, so a
            // success must carry a result.
            var applyPaymentRequest = new SaveIntakeVendorPaymentAppliedDateDetails
            {
                DepositUid = result.Result.DepositUid,
                AccountResponsiblePartyUid = result.Result.AccountResponsiblePartyUid,
                AppliedDate = result.Result.AppliedDate,
                IntakeVendorPaymentId = intakePayment.VendorPaymentId,
                VisitUid = result.Result.VisitUid
            };

            using (var objectContext = DbContextProvider.GetDefaultObjectContext(nameof(PollIntakeTransactionInfo) + "." + nameof(PollIntakeTransactionInfo.ProcessUpdate)))
            {
                // The request is serialized to JSON and queued under the name
                // SaveIntakeVendorPaymentAppliedDate. IntakeVendorPaymentId links it back to the
                // vendor payment.
                _billingRequestQueueService.Enqueue(objectContext,
                    "SaveIntakeVendorPaymentAppliedDate", JsonConvert.SerializeObject(applyPaymentRequest), 1);
            }
        }
    }
}
