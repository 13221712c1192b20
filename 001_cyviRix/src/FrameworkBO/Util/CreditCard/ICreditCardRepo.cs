/*
 * Declares the calls the application makes to a card payment service. These cover building widget
 * URLs for one-time payments and for annual or recurring consents, parsing the strings those
 * widgets return, and applying payments to Dralano. They also cover querying, changing or
 * cancelling consents, schedules, transactions, settlements and receipts, and reading service call
 * and error logs. Results come back as service response types, with queries returning arrays.
 * Transactions, consents and schedules are keyed by int ids, while parties, batches, deposits and
 * persons are keyed by Guids.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;

using cyviRix.Framework.Reporting;

namespace FrameworkBO.Util.CreditCard;

public interface ICreditCardRepo
{
	/// <summary>
	/// Is the credit card service available to make calls?
	/// This is transparent, none of the methods or properties should be called if it is not.
	/// </summary>
	bool IsCreditCardServiceAvailable { get; }

	/// <summary>
	/// The plural form returns an array of results for the party, while IsConsentAnnualOnFile below
	/// returns a single response for the same party id.
	/// </summary>
	AreConsentAnnualsOnFileResultResponseType[] AreConsentAnnualsOnFile(Guid accountResponsiblePartyId);

	IsConsentAnnualOnFileResponseType IsConsentAnnualOnFile(Guid accountResponsiblePartyId);

	/// <summary>
	/// Merchant, consent and party are nullable, so a caller can supply only some of them; a
	/// WorkflowLog is passed in as well.
	/// </summary>
	ConsentAnnualQueryCustomResultResponseType[] GetAnnualConsentsCustom(
		int? merchantId,
		int? consentId,
		Guid? accountResponsiblePartyId,
		WorkflowLog workflowLog);

	/// <summary>
	/// Each URL builder takes the party and a card note; only the one-time payment form also takes
	/// an amount and a redirect URL.
	/// </summary>
	string GetOneTimePaymentUrl(Guid accountResponsiblePartyId, decimal paymentAmount, string creditCardNote, string redirectUrl);

	string GetAnnualConsentUrl(Guid accountResponsiblePartyId, string creditCardNote);

	string GetRecurringConsentUrl(Guid accountResponsiblePartyId, string creditCardNote);

	/// <summary>
	/// Each Parse method takes the string returned by the widget of the matching kind and returns a
	/// typed response for it.
	/// </summary>
	OneTimePaymentWidgetReturnValueResponseType ParseOneTimePaymentWidgetReturnValue(string paymentResponseString);

	AnnualConsentWidgetReturnValueResponseType ParseAnnualConsentWidgetReturnValue(string annualConsentResponseString);

	RecurringConsentWidgetReturnValueResponseType ParseRecurringConsentWidgetReturnValue(string recurringConsentResponseString);

	/// <summary>
	/// The first overload carries partial-authorization and history-update flags. The second
	/// carries batch, appointment, deposit macro, card type name and an optional financial center
	/// instead.
	/// </summary>
	ApplyPaymentToDralanoResponseType ApplyPaymentToDralano(Guid accountResponsiblePartyId, decimal paymentAmount, bool isPartial, decimal partialAuthAmount, int txId, bool updateCreditCardTransactionHistory, string notes, int applicationSubmittingPayment, Guid paymentTypeUid);

	ApplyPaymentToDralanoResponseType ApplyPaymentToDralano(
		Guid accountResponsiblePartyId,
		Guid arBatchId,
		decimal paymentAmount,
		int txId,
		Guid appointmentId,
		Guid depositMacroId,
		string notes,
		string cardTypeName,
		Guid paymentTypeId,
		bool isPartial,
		decimal partialAuthAmount,
		int applicationSubmittingPayment,
		Guid? financialCenter);

	/// <summary>
	/// The second overload narrows the lookup by transaction id with a deposit id and a recipient
	/// type.
	/// </summary>
	GetTransactionReceiptResponseType GetTransactionReceipt(int txId);

	GetTransactionReceiptResponseType GetTransactionReceipt(int txId, Guid depositId, string recipientType);
		
	/// <summary>
	/// Annual and recurring receipts are both looked up by int consent id plus a recipient type.
	/// </summary>
	GetConsentAnnualReceiptResponseType GetConsentAnnualReceipt(int consentId, string recipientType);

	GetConsentRecurringReceiptResponseType GetConsentRecurringReceipt(int consentId, string recipientType);

	BatchSettleLogResponseType[] GetSettlementHistory(
		string batchSettleStatusName,
		DateTime createdOnBegin,
		DateTime createdOnEnd);

	/// <summary>
	/// Unlike the filters of GetAnnualConsentsCustom, consentId and merchantId here are plain ints,
	/// not nullable.
	/// </summary>
	TransactionLogResponseType[] GetTransactions(string txStatusName,
		string txTypeName,
		DateTime createdOnBegin,
		DateTime createdOnEnd,
		string firstName,
		string lastName,
		bool onlyIncludeTransactionWitoutMatchingDralanoDeposits,
		int consentId,
		int merchantId);

	RecurringSchedLineResponseType[] GetRecurringScheduleQuery(string status, DateTime dueOnStart, DateTime dueOnEnd, int consentId, int scheduleId);

	TransactionLogResponseType[] GetSettlementHistoryDetail(int batchLogId, string txStatusName, string txTypeName);

	/// <summary>
	/// Returns nothing; a caller learns the outcome only through other queries such as
	/// GetRecurringScheduleQuery.
	/// </summary>
	void RecurringScheduledPaymentsJob(DateTime runDate, int merchId, Guid defaultBatchUserId);

	PendingPaymentResponseType[] GetPendingPayments(Guid accountResponsiblePartyId);

	/// <summary>
	/// There are three ways to charge an annual consent. One returns a typed response, one returns
	/// only a deposit Guid and adds merchant, batch and card type, and the long form adds
	/// appointment, deposit macro, financial center and a Dralano card name.
	/// </summary>
	ConsentAnnualProcessPaymentResponseType ConsentAnnualProcessPayment(Guid accountResponsiblePartyId, int consentId, decimal paymentAmount, int applicationSubmittingPayment);

	Guid ConsentAnnualProcessPaymentReturnDepositId(Guid accountResponsiblePartyId, int consentId, int processAsMerchantId, decimal paymentAmount, int applicationSubmittingPayment, Guid arBatchId, string cardType);

	ConsentAnnualProcessPaymentResponseType ConsentAnnualProcessPayment(Guid accountResponsiblePartyId, Guid appointmentId, Guid depositMacroId, Guid arBatchId, Guid financialCenterId, int consentId, decimal paymentAmount, string cardNameDralano, string paymentTypeId, string creditCardNote, int applicationSubmittingPayment);

	/// <summary>
	/// Builds a settlement batch from a chosen list of int transaction ids.
	/// </summary>
	CreateSettlementBatchSelectiveResponseType CreateSettlementBatchSelective(List<int> transactions);

	ConsentGeneralResponseType[] GetConsentGeneral(
		DateTime startDate,
		DateTime endDate,
		DateTime createdOn,
		string accountHolderLastName,
		string accountHolderFirstName,
		string consentType,
		int consentId,
		string rpgId,
		bool displayCancelled,
		bool displayExpired);

	GetConsentAnnualFullDetailResponseType GetConsentAnnualFullDetail(int consentId);

	CancelConsentAnnualResponseType CancelConsentAnnual(int consentId);

	GetConsentRecurringFullDetailResponseType GetConsentRecurringFullDetail(int consentId);

	CancelConsentRecurringResponseType CancelConsentRecurring(int consentId);

	/// <summary>
	/// Returns the changed line in the same type that GetRecurringScheduleQuery returns as an
	/// array.
	/// </summary>
	RecurringSchedLineResponseType ModifyRecurringSchedule(int scheduleId, decimal paymentAmount, DateTime dueDate);

	CancelRecurringScheduleResponseType CancelRecurringSchedule(int schedId);

	/// <summary>
	/// Expiry month and year are separate ints. Only the annual form also takes numDays and
	/// limitLifeTime.
	/// </summary>
	ModifyConsentAnnualResponseType ModifyConsentAnnual(
		int consentId,
		int expMonth,
		int expYear,
		string email,
		string zipCode,
		string serviceDescription,
		int numDays,
		decimal limitLifeTime);

	ModifyConsentRecurringResponseType ModifyConsentRecurring(
		int consentId,
		int expMonth,
		int expYear,
		string email,
		string zipCode,
		string serviceDescription);

	GetTransactionStatusResponseType GetTransactionStatus(int transactionId);

	/// <summary>
	/// Voiding is keyed by deposit Guid, whereas GetTransactionStatus is keyed by int transaction
	/// id.
	/// </summary>
	TransactionVoidResponseType TransactionVoid(Guid depositId);

	/// <summary>
	/// Filters by submit date range, two error flags, user, remote session and call id. The two
	/// Guid lookups below return their records as arrays.
	/// </summary>
	ServiceCallsAndErrorHistoryResponseType[] GetServiceCallsAndErrorHistory(
		DateTime submitDateStart,
		DateTime submitDateEnd,
		bool includeOnlyErrors,
		bool includeErrors,
		Guid userPrmPersonId,
		string remoteSessionId,
		Guid creditCardServiceCallId);

	CreditCardErrorLogResponseType[] GetCreditCardErrorLog(Guid errorLogId);

	CreditCardServiceCallResponseType[] GetCreditCardServiceCall(Guid creditCardServiceCallId);

	GetNewSessionKeyResponseType GetNewSessionKey(Guid personId);
}
