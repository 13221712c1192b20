using System;
using cyviRix.Framework.Reporting;

namespace FrameworkBO.Util.CreditCard;

/// <summary>
/// Interface for credit card processing
/// </summary>
public interface ICreditCardProcessor
{
	/// <summary>
	/// Takes a credit card payment for a consent.  It will find out if there is an annual on file.  If not, it will process a one time payment for the entire amount.  If there is one on file, it will process the difference of not the total amount.  If the difference is 0, a one time payment will not be processed.
	/// </summary>
	/// <param name="accountResponsiblePartyUid">The Uid of the account responsible party.</param>
	/// <param name="consentId">This is the primary key in the consent table for the annual.</param>
	/// <param name="processAsMerchantId">The id of the merchant account through which to settle the payment.</param>
	/// <param name="payAmount">The amount to pay.</param>
	/// <param name="batchUid">The batch Uid through which the payment will be processed.</param>
	/// <param name="userUid">The Uid of the user who is processing this payment.</param>
	/// <param name="cardType">The type of card (Visa, MasterCard, etc) for display.</param>
	/// <returns></returns>
	Guid ProcessConsentPayment(Guid accountResponsiblePartyUid, int consentId, int processAsMerchantId, decimal payAmount, Guid batchUid, Guid userUid, string cardType);
	/// <summary>
	/// Gets the annuals on file for an account responsible party.
	/// </summary>
	/// <param name="merchantId">The id of the merchant account.</param>
	/// <param name="batchOwner">The owner of the batch.</param>
	/// <param name="accountResponsiblePartyUid">The Uid of the account responsible party.</param>
	/// <returns></returns>
	AccountResponsiblePartyConsentDetailList GetAnnualConsentsOnFile(int merchantId, Guid batchOwner, Guid accountResponsiblePartyUid);

	/// <summary>
	/// Every filter except batchOwner is nullable, so callers can query by merchant, consent or
	/// party in any mix; workflowLog receives the trace of the call.
	/// </summary>
	AnnualConsentResponse GetAnnualConsentsCustom(
		int? merchantId,
		int? consentId,
		Guid? accountResponsiblePartyUid,
		Guid batchOwner,
		WorkflowLog workflowLog);
    /// <summary>
    /// Error object for escaping &amp; handling CreditCaredExceptions.
    /// </summary>
    CreditCardException Error { get; }
}
