/*
 * Polls for patient payments and applies each one through
 * IInteliChartPaymentService.ProcessPayment. ProcessUpdate records every payment's outcome on
 * payloadContext.PollingDetails. A failure adds a failure identifier, reports a polling error and
 * sends a text notification to a recipient group read from the product parameter cache. A success
 * adds a success identifier and writes a separate "_Applied" entry to the IcMessageLog describing
 * the applied deposit. A failed reply is reported through PollingErrorInResponse, and exceptions
 * are logged without being rethrown.
 */
using System;
using System.Collections.Generic;
using AppService.Core.BusinessObjects.Extensions;
using AppService.Frameworks.Validation;
using FrameworkBO.Server.Caching;
using FrameworkBO.Server.InteliChart.Infrastructure;
using FrameworkBO.Server.InteliChart.Interfaces;
using FrameworkBO.Server.InteliChart.Models;
using FrameworkBO.Server.Interfaces;
using FrameworkBO.Server.Interfaces.Caching;
using FrameworkBO.Server.Interfaces.InteliChart;
using FrameworkBO.Server.Security;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.Interfaces.Messages;
using cyviRix.FrameworkBO.ServerLogging.Interfaces;
using cyviRix.FrameworkBO.Util.ServiceUtils;
using cyviRix.Prm.BusinessObject;
using Newtonsoft.Json;
using Neo.Extensions;

namespace FrameworkBO.Server.InteliChart.PayloadsPolling
{
    [ServiceInstance(ServiceID = "FrameworkBO.Server.InteliChart.PayloadsPolling.PollPatientPayments", ServiceVersion = "1.0",
        ServiceName = "PollPatientPayments", ServiceDescription = "Service to poll Premium Portal for Payments.")]
    public class PollPatientPayments : InteliChartPollingProcessorBase, IInteliChartPollingProcessor
    {
        private readonly IInteliChartPaymentService _paymentService;
        private readonly IProductParameterCache _cache;
        private readonly ISystemNotificationCreator _systemNotificationCreator;
        private readonly IInteliChartIcMessageLogger _messageLogger;
        
        public PollPatientPayments(IAppServerDbContext dbContextProvider, IInteliChartLogger logger, IInteliChartPaymentService paymentService,
            IProductParameterCache cache, ISystemNotificationCreator systemNotificationCreator, IInteliChartIcMessageLogger messageLogger) : base(dbContextProvider, logger, null)
        {
            _paymentService = paymentService;
            _cache = cache;
            _systemNotificationCreator = systemNotificationCreator;
            _messageLogger = messageLogger;
        }

        public override void ProcessSuccessPollResult(PayloadContext payloadContext)
        {
            try
            {
                var response = ConvertToDto<PollPatientPaymentsResponseDto>(payloadContext.RawReturn);

                if (response.Success)
                {
                    // Payments are handled in reply order. An exception in one ends the loop and
                    // is caught below, leaving later payments unprocessed in this call.
                    foreach (var payment in response.Payments)
                    {
                        ProcessUpdate(payloadContext, payment);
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

        private void ProcessUpdate(PayloadContext payloadContext, PaymentDto payment)
        {
            CommandResult<CreatePaymentResponse> result = _paymentService.ProcessPayment(payment);

            // Any result other than success takes the failure branch.
            if (!result.IsSuccess)
            {
                var errorMessage = $"Payment processing failed for ArpId {payment.AccountNumber}, TxId ${payment.TransactionId}: {result.GetErrorDescription()}";
                PollingErrorInResponse(payloadContext, errorMessage);
                
                // The failure identifier carries the error description but no object id.
                payloadContext.PollingDetails.FailureIdentifiers.Add(new PollingUpdateIdentifier() { Result = new UpdateValidationResult(false, result.GetErrorDescription()) });

                // Uses the same recipient lookup as PollIntakeTransactionInfo: the
                // InteliChart.BillPay.ErrorMessage.Recipients parameter, with the billers user
                // group passed to the lookup.
                Guid sendToGuid = _cache.GetGuidValue("InteliChart.BillPay.ErrorMessage.Recipients",
                    IcDefaultProductParameterValues.Values, SystemGuid.USERGROUP_BILLERS);
                using (var objectContext = DbContextProvider.GetDefaultObjectContext(nameof(PollPatientPayments)))
                {
                    var toIds = new List<Guid> {sendToGuid};
                    _systemNotificationCreator.CreateTextNotification(objectContext, SystemGuid.SystemNotificationPortalPaymentErrorMessageSubType,
                        toIds, "PollPatientPayments error", errorMessage);
                    // The notification is saved in a context opened only for it.
                    objectContext.SaveChanges();
                }
            }
            else
            {
                payloadContext.PollingDetails.SuccessIdentifiers.Add(new PollingUpdateIdentifier() { Result = new UpdateValidationResult(true, null) });

                // Logs the applied payment as if it were a reply. Status 200 and
                // SuccessfullyTransmitted true are fixed. Missing values fall back:
                // CallsLeftPerMinute to 0, RawReturn to an empty string when there is no result,
                // and both timestamps to the current UTC time.
                CreateMessageLogParameters parameters = new CreateMessageLogParameters
                {
                    CallsLeftPerMinute = payloadContext.CallsLeftPerMinute ?? 0,
                    DiagnosticMessage = $"Payment ${payment.Amount} applied to ${result.Result?.AccountResponsiblePartyName} with TransactionId ${payment.TransactionId}",
                    HttpStatusCode = 200,
                    MessageCategory = payloadContext.MessageCategory,
                    MessageName = payloadContext.MessageName + "_Applied",
                    MessageObjectId = result.Result?.DepositUid,
                    RawReturn = result?.Result != null ? JsonConvert.SerializeObject(result?.Result) : String.Empty,
                    RawSend = JsonConvert.SerializeObject(payment),
                    RepliedDateTime = result.Result?.AppliedDate ?? DateTime.UtcNow,
                    SentDateTime = payloadContext.SentDateTime ?? DateTime.UtcNow,
                    SuccessfullyTransmitted = true,
                    WebApiDirectory = payloadContext.WebApiDirectory
                };

                // Written only for successful payments; failures are reported through the polling
                // error and the notification instead.
                _messageLogger.WriteTo_IcMessageLog(parameters);
            }
        }
    }
}
