using System;

namespace FrameworkBO.Util.CreditCard
{
    /// <summary>
    /// Card payment, consent and settlement operations against the HUB gateway. Gateway ids (txId,
    /// consentId, merchId, scheduleId) are ints, while Dralano ids (account party, batch, deposit,
    /// appointment) are Guids. Amounts are decimal. applicationSubmittingPayment is an int code
    /// that identifies the submitting application.
    /// </summary>
    public interface ICreditCardRepository
    {
        /// <summary>
        /// Loads the values from Appsettings to determine that the credit card service will be available.
        /// </summary>
        bool IsCreditCardServiceAvailable { get; }

        /// <summary>
        /// Once Dralano and HUB(Quantum Gateway) system are kept in Synchronize,
        /// it opens consent-free window to CC service.
        /// It allows patient not to set up a CC payment consent.
        /// </summary>
        /// <param name="accountResponsiblePartyId">accountResponsiblePartyId to query the information.</param>
        /// <returns>Tells if the CC consent is required based on latest consent with CC details.</returns>
        AreConsentAnnualsOnFileResultResponseType[] AreConsentAnnualsOnFile(Guid accountResponsiblePartyId);

        /// <summary>
        /// Response type from IsConsentAnnualOnFile call.
        ///  Indicates whether the cc service is to be used and if a valid consent is on file.
        /// </summary>
        /// <param name="accountResponsiblePartyId">accountResponsiblePartyId to query the information.</param>
        /// <returns>The result of if a cc consent is on file.</returns>
        IsConsentAnnualOnFileResponseType IsConsentAnnualOnFile(Guid accountResponsiblePartyId);

        /// <summary>
        /// Response type from GetAnnualConsents call.
        /// Pulls back a list of the annual consents.
        /// </summary>
        /// <param name="merchId">merchId is the merchant ID in Gateway.</param>
        /// <param name="consentId">consentId is the Id to identify each CC transaction.</param>
        /// <param name="accountResponsiblePartyId">accountResponsiblePartyId to query the information.</param>
        /// <returns>Returns the response summary for the consent.</returns>
        ConsentAnnualQueryCustomResultResponseType[] GetAnnualConsentsCustom(int merchId, int consentId, Guid accountResponsiblePartyId);

        /// <summary>
        /// Builds the payment url string for the one time payment link/button.
        /// </summary>
        /// <param name="accountResponsiblePartyId">Used to look up information of the person making the payment.</param>
        /// <param name="paymentAmount">Payment amount to set default 2 decimal places.</param>
        /// <param name="creditCardNote">Note that will save with the transaction.</param>
        /// <param name="redirectUrl">url to direct after the payment has been processed.  Will pass back information to this page (like transactionId) in the url.</param>
        /// <returns>string that can be used a url string that can be called directly.</returns>
        string GetOneTimePaymentUrl(Guid accountResponsiblePartyId, decimal paymentAmount, string creditCardNote, string redirectUrl);

        /// <summary>
        /// Builds the consent url string for the customer to sign an annual consent.
        /// </summary>
        /// <param name="accountResponsiblePartyId">Used to look up insurance information.</param>
        /// <param name="creditCardNote">Note that will save with the consent.</param>
        /// <returns>string that can be used a url string that can be called directly.</returns>
        string GetAnnualConsentUrl(Guid accountResponsiblePartyId, string creditCardNote);

        /// <summary>
        /// Builds the consent url string for the customer to sign an recurring consent.
        /// </summary>
        /// <param name="accountResponsiblePartyId">Used to look up insurance information.</param>
        /// <param name="creditCardNote">Note that will save with the consent.</param>
        /// <returns>string that can be used a url string that can be called directly.</returns>
        string GetRecurringConsentUrl(Guid accountResponsiblePartyId, string creditCardNote);

        /// <summary>
        /// Parses the information returned from the payment return string.
        /// </summary>
        /// <param name="paymentResponseString">THe returned string from the payment processed.</param>
        /// <returns>Object to use easily for accessing information.</returns>
        OneTimePaymentWidgetReturnValueResponseType ParseOneTimePaymentWidgetReturnValue(string paymentResponseString);

        /// <summary>
        /// Parses the information returned from the annual consent return string.
        /// </summary>
        /// <param name="annualConsentResponseString">THe returned string from the payment processed.</param>
        /// <returns>Object to use easily for accessing information.</returns>
        AnnualConsentWidgetReturnValueResponseType ParseAnnualConsentWidgetReturnValue(string annualConsentResponseString);

        /// <summary>
        /// Parses the information returned from the recurring consent return string.
        /// </summary>
        /// <param name="recurringConsentResponseString">THe returned string from the payment processed.</param>
        /// <returns>Object to use easily for accessing information.</returns>
        RecurringConsentWidgetReturnValueResponseType ParseRecurringConsentWidgetReturnValue(string recurringConsentResponseString);

        /// <summary>
        /// Takes an Dralano transaction and the depositId from HUB and applies the payment to it.
        /// </summary>
        /// <param name="accountResponsiblePartyId">Used to look up account information.</param>
        /// <param name="paymentAmount">Amount in the transaction.</param>
        /// <param name="txId">TxId is the merchant transaction id.</param>
        /// <param name="updateCreditCardTransactionHistory">Controls if the transaction history should get update.</param>
        /// <param name="isPartial">TypeConstringg to find out if the transaction was predetermined to be partially authorized with the calling program.</param>
        /// <param name="partialAuthAmount">Amount that is being process partially authorized.</param>
        /// <param name="notes">Note that may be attached to the payment. Allow for user notations.</param>
        /// <param name="applicationSubmittingPayment">Note from where the transaction came from.  ie.  patient portal, etc</param>
        /// <param name="paymentTypeUid">PaymentTypeUid to pass along the selected CC in Dralano.  If empty will default select what came from from HUB.</param>
        /// <returns></returns>
        ApplyPaymentToDralanoResponseType ApplyPaymentToDralano(Guid accountResponsiblePartyId, decimal paymentAmount, bool isPartial, decimal partialAuthAmount, int txId, bool updateCreditCardTransactionHistory, string notes, int applicationSubmittingPayment, Guid paymentTypeUid);

        /// <summary>
        /// Takes an Dralano transaction info from HUB and applies the payment to it.
        /// </summary>
        /// <param name="accountResponsiblePartyId">Used to look up account information.</param>
        /// <param name="arBatchId">Dralano arBatchId Uid to attach the payment to it.</param>
        /// <param name="paymentAmount">Amount in the transaction.</param>
        /// <param name="txId">TxId is the merchant transaction id.</param>
        /// <param name="appointmentId">Dralano appointmentId to apply the payment to it.</param>
        /// <param name="depositMacroId">Unique ID of deposit applied (as macro id).</param>
        /// <param name="notes">Note that may be attached to the payment. Allow for user notations.</param>
        /// <param name="cardTypeName">Type of card name from the transaction.</param>
        /// <param name="paymentTypeId">PaymentTypeId to pass along the selected CC in Dralano.  If empty will default select what came from from HUB.</param>
        /// <param name="isPartial">Type to find out if the transaction was predetermined to be partially authorized with the calling program.</param>
        /// <param name="partialAuthAmount">Amount that was partial.  This is returned back from the query in GetTransactionStatus.</param>
        /// <param name="applicationSubmittingPayment">Note from where the transaction came from.  ie.  patient portal, etc</param>
        /// <returns></returns>
        ApplyPaymentToDralanoResponseType ApplyPaymentToDralano(Guid accountResponsiblePartyId, Guid arBatchId, decimal paymentAmount, int txId, Guid appointmentId, Guid depositMacroId, string notes, string cardTypeName, Guid paymentTypeId, bool isPartial, decimal partialAuthAmount, int applicationSubmittingPayment);

        /// <summary>
        /// Response type from GetTransactionReceipt call.
        /// Gets receipt details for transaction.
        /// </summary>
        /// <param name="txId">TxId is the merchant transaction id.</param>
        /// <returns>Result object to find out the details of the transaction.</returns>
        GetTransactionReceiptResponseType GetTransactionReceipt(int txId);

        /// <summary>
        /// Response type from GetTransactionReceipt call.
        /// Gets receipt details for transaction.
        /// </summary>
        /// <param name="txId">TxId is the merchant transaction id.</param>
        /// <param name="depositId">DepositId the arDeposit.</param>
        /// <param name="recipientType"> Type of recipient patient, patientAccountOwner, provider, PatientCare.</param>
        /// <returns>Result object to find out the details of the transaction.</returns>
        GetTransactionReceiptResponseType GetTransactionReceipt(int txId, Guid depositId, string recipientType);

        /// <summary>
        /// Response type from GetConsentAnnualReceipt call.
        /// Gets Annual Consent receipt and IFrame details with authCode.
        /// </summary>
        /// <param name="consentId">ConsentId is the CC consent Id.</param>
        /// <param name="recipientType">Recipient type patient, patientAccountOwner, provider, PatientCare.</param>
        /// <returns>response object with properties of the Consent Annual Receipt.</returns>
        GetConsentAnnualReceiptResponseType GetConsentAnnualReceipt(
            int consentId,
            string recipientType);

        /// <summary>
        /// Response type from GetConsentRecurringReceipt call.
        /// Gets Recurring Consent receipt and IFrame details with authCode.
        /// </summary>
        /// <param name="consentId">consentId is the CC consent Id.</param>
        /// <param name="recipientType">Recipient type patient, patientAccountOwner, provider, PatientCare.</param>
        /// <returns>response object with properties of the Consent Recurring Receipt.</returns>
        GetConsentRecurringReceiptResponseType GetConsentRecurringReceipt(
            int consentId,
            string recipientType);

        /// <summary>
        /// Response type from GetSettlementHistory call.
        /// Gets list of historical settlement batches for Patient Portal.
        /// </summary>
        /// <param name="batchSettleStatusName">Batch settlement status name, see batchSettle enum.</param>
        /// <param name="createdOnBegin">Start date (Transactions created after).</param>
        /// <param name="createdOnEnd">End date (Transactions created after).</param>
        /// <returns>Payments an object response type.</returns>
        BatchSettleLogResponseType[] GetSettlementHistory(string batchSettleStatusName, DateTime createdOnBegin, DateTime createdOnEnd);

        /// <summary>
        /// Response type from GetTransactions call.
        /// Gets list of transactions.
        /// </summary>
        /// <param name="txStatusName">Transaction status name, see txStatus enum.</param>
        /// <param name="txTypeName">Transaction type name, see txType enum.</param>
        /// <param name="createdOnBegin">Start date (Transactions created after).</param>
        /// <param name="createdOnEnd">End date (Transactions created after).</param>
        /// <param name="firstName">First Name of Account Holder.</param>
        /// <param name="lastName">Last Name of Account Holder.</param>
        /// <param name="onlyIncludeTransactionWitoutMatchingDralanoDeposits">Indicate if only include transaction which are captured but not applied to dralano.</param>
        /// <param name="consentId">Id of the consent used in transaction.</param>
        /// <returns>Payments an object of the transaction response.</returns>
        TransactionLogResponseType[] GetTransactions(
            string txStatusName,
            string txTypeName,
            DateTime createdOnBegin,
            DateTime createdOnEnd,
            string firstName,
            string lastName,
            bool onlyIncludeTransactionWitoutMatchingDralanoDeposits,
            int consentId);

        /// <summary>
        /// Response type from GetRecurringScheduleQuery call.
        /// Gets list of recurring schedule.
        /// </summary>
        /// <param name="status">Recurring schedule status, see recurringStatus enum.</param>
        /// <param name="dueOnStart">Start date (Scheduled Payments due on or after).</param>
        /// <param name="dueOnEnd">End date (Scheduled Payments due on or before).</param>
        /// <param name="consentId">Id of the consent associated to scheduled payment.</param>
        /// <param name="scheduleId">Id of the recurring schedule.</param>
        /// <returns>Payments a list of the consents.</returns>
        RecurringSchedLineResponseType[] GetRecurringScheduleQuery(string status, DateTime dueOnStart, DateTime dueOnEnd, int consentId, int scheduleId);

        /// <summary>
        /// Response type from GetSettlementHistoryDetail call.
        /// Gets detail of a settlement batch for Patient Portal history.
        /// </summary>
        /// <param name="batchLogId">Id of the batch log.</param>
        /// <param name="txStatusName">Transaction status name, see txStatus enum.</param>
        /// <param name="txTypeName">Transaction type name, see txType enum.</param>
        /// <returns>Settlement History a list of the transaction detail.</returns>
        TransactionLogResponseType[] GetSettlementHistoryDetail(int batchLogId, string txStatusName, string txTypeName);

        /// <summary>
        /// The job is meant to process all of the scheduled payments for a particular day. The CC service will create a file with all the consent and the amounts
        /// associated to the scheduled payments. The file will store all of the consent and payment details for HUB to process and then process those payments
        /// through the credit card gateway to take the payment. It will then update the consent with status of Received.  The job will then connect back to Dralano and
        /// put in the a credit card batch into Dralano to readily apply the batch to replicate the payments in Dralano.
        /// </summary>
        /// <param name="runDate">Processing date.</param>
        /// <param name="merchId">MID to be processed.</param>
        /// <param name="defaultBatchUserId">Default the batch user to add into Dralano</param>
        void RecurringScheduledPaymentsJob(DateTime runDate, int merchId, Guid defaultBatchUserId);

        /// <summary>
        /// Response type from GetPendingPayments call.
        /// Gets list of pending payment objects.
        /// </summary>
        /// <param name="accountResponsiblePartyId">To find the pending payments from this account holder.</param>
        /// <returns>list of PendingPaymentResults.</returns>
        PendingPaymentResponseType[] GetPendingPayments(Guid accountResponsiblePartyId);

        /// <summary>
        /// Response type from ConsentAnnualProcessPayment call.
        /// Processes an annual (postpaid) payment using the customers consent.
        /// </summary>
        /// <param name="accountResponsiblePartyId">AccountResponsibleParty associated with this consent.</param>
        /// <param name="consentId">Consent ID to process the payment with (from HUB).</param>
        /// <param name="paymentAmount">Amount to charge to the credit card.</param>
        /// <param name="applicationSubmittingPayment">Application submitting payment will be displayed in Dralano settings audit history, ex 'ePortal'.</param>
        /// <returns>Transaction object of the transaction processed.</returns>
        ConsentAnnualProcessPaymentResponseType ConsentAnnualProcessPayment(Guid accountResponsiblePartyId, int consentId, decimal paymentAmount, int applicationSubmittingPayment);

        /// <summary>
        /// Response type from ConsentAnnualProcessPayment call.
        /// Processes an annual (postpaid) payment using the customers consent.
        /// </summary>
        /// <param name="accountResponsiblePartyId">AccountResponsibleParty associated with this consent.</param>
        /// <param name="consentId">Consent ID to process the payment with (from HUB).</param>
        /// <param name="paymentAmount">Amount to charge to the credit card.</param>
        /// <param name="applicationSubmittingPayment">Application submitting payment will be displayed in Dralano settings audit history, ex 'ePortal'.</param>
        /// <param name="arBatchId">Batch to be used to canceled out.</param>
        /// <param name="cardType">Credit Card information to get the payment type.</param>
        /// <returns>Deposit Id tied to this transaction.</returns>
        Guid ConsentAnnualProcessPaymentReturnDepositId(Guid accountResponsiblePartyId, int consentId, decimal paymentAmount, int applicationSubmittingPayment, Guid arBatchId, string cardType);

        /// <summary>
        /// Response type from ConsentAnnualProcessPayment call.
        /// Processes an annual (postpaid) with the Dralano details for applying the payment into Dralano directly.
        /// </summary>
        /// <param name="accountResponsiblePartyId">AccountResponsibleParty associated with this consent.</param>
        /// <param name="appointmentId">Dralano appointmentId to cancel out in batch payment.</param>
        /// <param name="depositMacroId">Macro id of the deposit to apply to the Dralano transaction.</param>
        /// <param name="arBatchId">Dralano arBatchId associated to this deposit.</param>
        /// <param name="consentId">Consent ID to process the payment with (from HUB).</param>
        /// <param name="paymentAmount">Amount to charge to the credit card.</param>
        /// <param name="cardNameDralano">Name of type of card.</param>
        /// <param name="paymentTypeId">Type of card payment to post Dralano  (Visa,Mastercard,etc).</param>
        /// <param name="creditCardNote">Credit Card note to process into HUB merchant note.</param>
        /// <param name="applicationSubmittingPayment">Application submitting payment will be displayed in Dralano settings audit history, ex 'ePortal'.</param>
        /// <returns>Transaction object of the transaction processed.</returns>
        ConsentAnnualProcessPaymentResponseType ConsentAnnualProcessPayment(Guid accountResponsiblePartyId, Guid appointmentId, Guid depositMacroId, Guid arBatchId, int consentId, decimal paymentAmount, string cardNameDralano, string paymentTypeId, string creditCardNote, int applicationSubmittingPayment);

        /// <summary>
        /// Generates a new settlement batch with the given transactions.
        /// </summary>
        /// <param name="transactions">Transaction IDs.</param>
        /// <returns>An object of a generated settlement batch id and error object.</returns>
        CreateSettlementBatchSelectiveResponseType CreateSettlementBatchSelective(System.Collections.Generic.List<int> transactions);

        /// <summary>
        /// Returns a list of consent objects of the consent response.
        /// Response type from GetConsentGeneral call.
        /// Gets list of consents.
        /// </summary>
        /// <param name="startDate">Consent start date, return consents created on or after.</param>
        /// <param name="endDate">Consent end date, return consents created on or before.</param>
        /// <param name="createdOn">Return all consents created on this day. Time can be ignored.</param>
        /// <param name="accountHolderLastName">Account holder's last name.</param>
        /// <param name="accountHolderFirstName">Account holder's first name.</param>
        /// <param name="consentType">Consent type.</param>
        /// <param name="consentId">Consent id.</param>
        /// <param name="rpgId">Rpg id.</param>
        /// <param name="displayCancelled">View cancelled.</param>
        /// <param name="displayExpired">View expired.</param>
        /// <returns>List of consent object.</returns>
        ConsentGeneralResponseType[] GetConsentGeneral(DateTime startDate, DateTime endDate, DateTime createdOn, string accountHolderLastName, string accountHolderFirstName, string consentType, int consentId, string rpgId, bool displayCancelled, bool displayExpired);

        /// <summary>
        /// Response type from GetConsentAnnualFullDetail call.
        /// Gets full information about a consent.
        /// </summary>
        /// <param name="consentId">Consent id.</param>
        /// <returns>Object of the consent response type.</returns>
        GetConsentAnnualFullDetailResponseType GetConsentAnnualFullDetail(int consentId);

        /// <summary>
        /// Response type from CancelConsentAnnual call.
        /// Cancels an annual consent.
        /// </summary>
        /// <param name="consentId">Consent id.</param>
        /// <returns>Returns an object of the cancel response.</returns>
        CancelConsentAnnualResponseType CancelConsentAnnual(int consentId);

        /// <summary>
        /// Gets consent recurring full detail from Gateway.
        /// Returns all associated payment schedules.
        /// </summary>
        /// <param name="consentId">Consent id.</param>
        /// <returns>Object of the consent Recurring response type.</returns>
        GetConsentRecurringFullDetailResponseType GetConsentRecurringFullDetail(int consentId);

        /// <summary>
        /// Cancels an ongoing recurring consent. Any unpaid scheduled payments will not be paid.
        /// </summary>
        /// <param name="consentId">Consent id.</param>
        /// <returns>Cancel Consent Recurring Response.</returns>
        CancelConsentRecurringResponseType CancelConsentRecurring(int consentId);

        /// <summary>
        /// Modifies a future scheduled payment.
        /// </summary>
        /// <param name="scheduleId">ID of the scheduled payment.</param>
        /// <param name="paymentAmount">Payment amount.</param>
        /// <param name="dueDate">Payment date.</param>
        /// <returns>Recurring Sched LineResponse type and Error object.</returns>
        RecurringSchedLineResponseType ModifyRecurringSchedule(int scheduleId, decimal paymentAmount, DateTime dueDate);

        /// <summary>
        /// Cancels a future scheduled recurring payment.
        /// </summary>
        /// <param name="schedId">ID of the scheduled payment.</param>
        /// <returns>Cancel Recurring Schedule Response.</returns>
        CancelRecurringScheduleResponseType CancelRecurringSchedule(int schedId);

        /// <summary>
        /// Modifies an annual consent.
        /// </summary>
        /// <param name="consentId">ID of the annual consent.</param>
        /// <param name="expMonth">Expiration month on file for billing.</param>
        /// <param name="expYear">Expirration year on file for billing.</param>
        /// <param name="email">Email of the consent holder.</param>
        /// <param name="zipCode">Zipcode of the cardholder.</param>
        /// <param name="serviceDescription">Service description to to be displayed as a form subtitle.</param>
        /// <param name="numDays">>Number of days to charge from the consent creation date.</param>
        /// <param name="limitLifeTime">Maximum amount to charge during the lifetime of the consent.</param>
        /// <returns>Modify an Consent Annual Response.</returns>
        ModifyConsentAnnualResponseType ModifyConsentAnnual(int consentId, int expMonth, int expYear, string email, string zipCode, string serviceDescription, int numDays, decimal limitLifeTime);

        /// <summary>
        /// Modifies a recurring consent.
        /// </summary>
        /// <param name="consentId">Id of the recurring consent.</param>
        /// <param name="expMonth">Expiration month on file for billing.</param>
        /// <param name="expYear">Expirration year on file for billing.</param>
        /// <param name="email">Email of the consent holder.</param>
        /// <param name="zipCode">Zipcode of the cardholder.</param>
        /// <param name="serviceDescription">Service description to to be displayed as a form subtitle.</param>
        /// <returns>Modify an Consent Recurring Response.</returns>
        ModifyConsentRecurringResponseType ModifyConsentRecurring(int consentId, int expMonth, int expYear, string email, string zipCode, string serviceDescription);

        /// <summary>
        /// Get status code for attempted transaction.
        /// </summary>
        /// <param name="transactionId">Expiration month on file for billing.</param>
        /// <returns>Gets the Current Transaction Status</returns>
        GetTransactionStatusResponseType GetTransactionStatus(int transactionId);

        /// <summary>
        /// Creates a transaction reversal. Primarily used by front end clients who cancel a order during checkout.
        /// </summary>
        /// <param name="depositId">Unique ID of deposit to void (payment).</param>
        /// <returns>Transaction Void Response.</returns>
        TransactionVoidResponseType TransactionVoid(Guid depositId);

        /// <summary>
        /// Gets service call history.
        /// </summary>
        /// <param name="submitDateStart">Service calls after submit datetime.</param>
        /// <param name="submitDateEnd">Service calls before submit datetime.</param>
        /// <param name="includeOnlyErrors">Include all service calls, not just those with errors.</param>
        /// <param name="includeErrors">Include error information.</param>
        /// <param name="userPrmPersonId">Filter by user person id (Guid).</param>
        /// <param name="remoteSessionId">Filter by remote session id (string).</param>
        /// <param name="creditCardServiceCallId">Filter by credit card service call id (Unique Id).</param>
        /// <returns>Service Calls and Errors History Response.</returns>
        ServiceCallsAndErrorHistoryResponseType[] GetServiceCallsAndErrorHistory(DateTime submitDateStart, DateTime submitDateEnd, bool includeOnlyErrors, bool includeErrors, Guid userPrmPersonId, string remoteSessionId, Guid creditCardServiceCallId);

        /// <summary>
        /// Get all errors from a service call.
        /// </summary>
        /// <param name="errorLogId">ID for a specific error.</param>
        /// <returns>Credit Card Error Log Response.</returns>
        CreditCardErrorLogResponseType[] GetCreditCardErrorLog(Guid errorLogId);

        /// <summary>
        /// Returns service call details.
        /// </summary>
        /// <param name="creditCardServiceCallId">ID of the service call.</param>
        /// <returns>Credit Card Service Call Response.</returns>
        CreditCardServiceCallResponseType[] GetCreditCardServiceCall(Guid creditCardServiceCallId);

        /// <summary>
        /// Gets credit card session key used by REST.
        /// </summary>
        /// <param name="personId">Id of person in session.</param>
        /// <returns>New session key.</returns>
        GetNewSessionKeyResponseType GetNewSessionKey(Guid personId);
    }
}
