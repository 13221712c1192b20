/*
 * Envelope of replies, the counterpart of InputArgumentsType. It has one property per service
 * operation, named the same and typed as that operation's response class. It is reached through
 * ServerResponseType.Results, beside the Error member. Unset properties stay null. A reader takes
 * the property named after the operation it called and has to allow for that property being null.
 */
using System;

namespace FrameworkBO.Util.CreditCard
{
    public class ResultsType
    {
        public AnnualConsentWidgetReturnValueResponseType AnnualConsentWidgetReturnValue { get; set; }
        public ApplyPaymentToDralanoResponseType ApplyPaymentToDralano { get; set; }
        public AreConsentAnnualsOnFileResponseType AreConsentAnnualsOnFile { get; set; }
        public CancelConsentAnnualResponseType CancelConsentAnnual { get; set; }
        public CancelConsentRecurringResponseType CancelConsentRecurring { get; set; }
        public CancelRecurringScheduleResponseType CancelRecurringSchedule { get; set; }
        public ConsentAnnualProcessPaymentResponseType ConsentAnnualProcessPayment { get; set; }
        public ConsentAnnualQueryCustomResponseType ConsentAnnualQueryCustom { get; set; }
        public CreateSettlementBatchSelectiveResponseType CreateSettlementBatchSelective { get; set; }
        public GetAnnualConsentUrlResponseType GetAnnualConsentUrl { get; set; }
        public GetConsentAnnualFullDetailResponseType GetConsentAnnualFullDetail { get; set; }
        public GetConsentAnnualQueryResponseType GetConsentAnnualQuery { get; set; }
        public GetConsentAnnualReceiptResponseType GetConsentAnnualReceipt { get; set; }
        /// <summary>
        /// As on the request side, the _DS annual receipt shares
        /// GetConsentAnnualReceiptResponseType with the plain receipt.
        /// </summary>
        public GetConsentAnnualReceiptResponseType GetConsentAnnualReceipt_DS { get; set; }
        public GetConsentExpiringQueryResponseType GetConsentExpiringQuery { get; set; }
        public GetConsentGeneralQueryResponseType GetConsentGeneralQuery { get; set; }
        public GetConsentRecurringFullDetailResponseType GetConsentRecurringFullDetail { get; set; }
        public GetConsentRecurringQueryResponseType GetConsentRecurringQuery { get; set; }
        public GetConsentRecurringReceiptResponseType GetConsentRecurringReceipt { get; set; }
        /// <summary>
        /// The _DS recurring receipt likewise reuses the plain recurring receipt's response type.
        /// </summary>
        public GetConsentRecurringReceiptResponseType GetConsentRecurringReceipt_DS { get; set; }
        public GetCreditCardErrorLogResponseType GetCreditCardErrorLog { get; set; }
        /// <summary>
        /// Even this single-uid lookup returns an array plus NumRecords, like the query replies,
        /// rather than one record.
        /// </summary>
        public GetCreditCardServiceCallResponseType GetCreditCardServiceCall { get; set; }
        public GetNewSessionKeyResponseType GetNewSessionKey { get; set; }
        public GetOneTimePaymentUrlResponseType GetOneTimePaymentUrl { get; set; }
        public GetPendingPaymentsResponseType GetPendingPayments { get; set; }
        public GetRecurringConsentUrlResponseType GetRecurringConsentUrl { get; set; }
        public GetRecurringScheduleQueryResponseType GetRecurringScheduleQuery { get; set; }
        public GetServiceCallsAndErrorHistoryResponseType GetServiceCallsAndErrorHistory { get; set; }
        public GetSettlementHistoryResponseType GetSettlementHistory { get; set; }
        public GetSettlementHistoryDetailResponseType GetSettlementHistoryDetail { get; set; }
        public GetTransactionReceiptResponseType GetTransactionReceipt { get; set; }
        /// <summary>
        /// Both transaction receipt members share GetTransactionReceiptResponseType, which holds
        /// only ReceiptHtml.
        /// </summary>
        public GetTransactionReceiptResponseType GetTransactionReceipt_DS { get; set; }
        public GetTransactionStatusResponseType GetTransactionStatus { get; set; }
        public GetTransactionsResponseType GetTransactions { get; set; }
        public IsConsentAnnualOnFileResponseType IsConsentAnnualOnFile { get; set; }
        public IsDuplicatePaymentResponseType IsDuplicatePayment { get; set; }
        /// <summary>
        /// Both consent-modify replies carry only an integer ID.
        /// </summary>
        public ModifyConsentAnnualResponseType ModifyConsentAnnual { get; set; }
        public ModifyConsentRecurringResponseType ModifyConsentRecurring { get; set; }
        public ModifyRecurringScheduleResponseType ModifyRecurringSchedule { get; set; }
        public OneTimePaymentWidgetReturnValueResponseType OneTimePaymentWidgetReturnValue { get; set; }
        public RecurringConsentWidgetReturnValueResponseType RecurringConsentWidgetReturnValue { get; set; }
        public RecurringScheduledPaymentsJobResponseType RecurringScheduledPaymentsJob { get; set; }
        public TransactionVoidResponseType TransactionVoid { get; set; }
    }
}
