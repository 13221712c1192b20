/*
 * Envelope of request arguments for every service operation. It has one property per operation,
 * named after that operation and typed as its request class. ResultsType carries the same property
 * names for the replies, so a request member and its answer are found under one name. Properties
 * left unset stay null. Nothing in the type limits it to one operation per envelope, so which
 * members get filled is decided by the code that builds it.
 */
using System;

namespace FrameworkBO.Util.CreditCard
{
    public class InputArgumentsType
    {
        public AnnualConsentWidgetReturnValueRequestType AnnualConsentWidgetReturnValue { get; set; }
        public ApplyPaymentToDralanoRequestType ApplyPaymentToDralano { get; set; }
        public AreConsentAnnualsOnFileRequestType AreConsentAnnualsOnFile { get; set; }
        public CancelConsentAnnualRequestType CancelConsentAnnual { get; set; }
        public CancelConsentRecurringRequestType CancelConsentRecurring { get; set; }
        public CancelRecurringScheduleRequestType CancelRecurringSchedule { get; set; }
        public ConsentAnnualProcessPaymentRequestType ConsentAnnualProcessPayment { get; set; }
        public ConsentAnnualQueryCustomRequestType ConsentAnnualQueryCustom { get; set; }
        public CreateSettlementBatchSelectiveRequestType CreateSettlementBatchSelective { get; set; }
        public GetAnnualConsentUrlRequestType GetAnnualConsentUrl { get; set; }
        public GetConsentAnnualFullDetailRequestType GetConsentAnnualFullDetail { get; set; }
        public GetConsentAnnualQueryRequestType GetConsentAnnualQuery { get; set; }
        public GetConsentAnnualReceiptRequestType GetConsentAnnualReceipt { get; set; }
        /// <summary>
        /// The _DS variant reuses GetConsentAnnualReceiptRequestType, so both annual receipt calls
        /// take identical arguments and differ only in the property that carries them.
        /// </summary>
        public GetConsentAnnualReceiptRequestType GetConsentAnnualReceipt_DS { get; set; }
        public GetConsentExpiringQueryRequestType GetConsentExpiringQuery { get; set; }
        public GetConsentGeneralQueryRequestType GetConsentGeneralQuery { get; set; }
        public GetConsentRecurringFullDetailRequestType GetConsentRecurringFullDetail { get; set; }
        public GetConsentRecurringQueryRequestType GetConsentRecurringQuery { get; set; }
        public GetConsentRecurringReceiptRequestType GetConsentRecurringReceipt { get; set; }
        /// <summary>
        /// Same pairing for recurring receipts: the _DS member shares the plain receipt's request
        /// type.
        /// </summary>
        public GetConsentRecurringReceiptRequestType GetConsentRecurringReceipt_DS { get; set; }
        public GetCreditCardErrorLogRequestType GetCreditCardErrorLog { get; set; }
        public GetCreditCardServiceCallRequestType GetCreditCardServiceCall { get; set; }
        public GetNewSessionKeyRequestType GetNewSessionKey { get; set; }
        public GetOneTimePaymentUrlRequestType GetOneTimePaymentUrl { get; set; }
        public GetPendingPaymentsRequestType GetPendingPayments { get; set; }
        public GetRecurringConsentUrlRequestType GetRecurringConsentUrl { get; set; }
        public GetRecurringScheduleQueryRequestType GetRecurringScheduleQuery { get; set; }
        public GetServiceCallsAndErrorHistoryRequestType GetServiceCallsAndErrorHistory { get; set; }
        public GetSettlementHistoryRequestType GetSettlementHistory { get; set; }
        public GetSettlementHistoryDetailRequestType GetSettlementHistoryDetail { get; set; }
        public GetTransactionReceiptRequestType GetTransactionReceipt { get; set; }
        /// <summary>
        /// Transaction receipts follow the same pattern, with both members typed
        /// GetTransactionReceiptRequestType.
        /// </summary>
        public GetTransactionReceiptRequestType GetTransactionReceipt_DS { get; set; }
        public GetTransactionStatusRequestType GetTransactionStatus { get; set; }
        public GetTransactionsRequestType GetTransactions { get; set; }
        public IsConsentAnnualOnFileRequestType IsConsentAnnualOnFile { get; set; }
        public IsDuplicatePaymentRequestType IsDuplicatePayment { get; set; }
        public ModifyConsentAnnualRequestType ModifyConsentAnnual { get; set; }
        public ModifyConsentRecurringRequestType ModifyConsentRecurring { get; set; }
        public ModifyRecurringScheduleRequestType ModifyRecurringSchedule { get; set; }
        public OneTimePaymentWidgetReturnValueRequestType OneTimePaymentWidgetReturnValue { get; set; }
        public RecurringConsentWidgetReturnValueRequestType RecurringConsentWidgetReturnValue { get; set; }
        /// <summary>
        /// The job arguments hold a run date, a merchant id and a default batch user uid; the
        /// matching result holds only a HasErrors flag.
        /// </summary>
        public RecurringScheduledPaymentsJobRequestType RecurringScheduledPaymentsJob { get; set; }
        public TransactionVoidRequestType TransactionVoid { get; set; }
    }
}
