/*
 * Exposes credit card consent, payment, receipt, settlement, schedule and logging operations as
 * methods of a sync task, and returns each repository result unchanged. Every method follows the
 * same pattern. It resolves the current session user's PRM id, builds a new CreditCardRepository
 * from the supplied database context and that id, and makes one call. The using block disposes the
 * repository even if the call throws. No state is held between calls; the only shared logic is the
 * user id lookup.
 */
using cyviRix.Framework.Service;
using cyviRix.Framework.Security;
using System;
using cyviRix.Framework.Interfaces;
using cyviRix.Framework.Exceptions;
using System.Collections.Generic;

namespace FrameworkBO.Util.CreditCard
{
    /// <summary>
    /// Holds no fields, so the public methods are independent and may be called in any order, each
    /// opening and disposing its own repository.
    /// </summary>
    public class CreditCardWindowsSyncTaskWrapper : SecuredSyncTask
    {
        /// <summary>
        /// Supplies the user id handed to every repository constructor in this class.
        /// </summary>
        private Guid GetSessionUserPrmId()
        {
            // When the session reports a user, that id is used; when it reports Guid.Empty, a
            // fixed constant GUID is used instead, so the repository never receives an empty id
            // from here. The session lookup runs twice when a user is present.
            Guid personId = (SecurityManager.GetSessionUserPRMUid() != Guid.Empty) ? SecurityManager.GetSessionUserPRMUid() : new Guid("40CFD3BD-E9DE-4A2B-A43C-0678D9CABEDB");
            return personId;
        }

        public AreConsentAnnualsOnFileResultResponseType[] AreConsentAnnualsOnFile(IDBContext idbContext, Guid accountResponsiblePartyId)
        {
            // The repository is built per call with the session user id and disposed when the
            // using block ends, including when the call throws.
            using (CreditCardRepository repoCotext = new CreditCardRepository(idbContext, GetSessionUserPrmId()))
            {
                return repoCotext.AreConsentAnnualsOnFile(accountResponsiblePartyId);
            }
        }

        /// <summary>
        /// Single-result counterpart of AreConsentAnnualsOnFile for the same responsible party id;
        /// the response object comes straight from the repository.
        /// </summary>
        public IsConsentAnnualOnFileResponseType IsConsentAnnualOnFile(IDBContext idbContext, Guid accountResponsiblePartyId)
        {
            using (CreditCardRepository repoCotext = new CreditCardRepository(idbContext, GetSessionUserPrmId()))
            {
                return repoCotext.IsConsentAnnualOnFile(accountResponsiblePartyId);
            }
        }

        /// <summary>
        /// All three filters are nullable and forwarded unchanged, so how a null filter is treated
        /// is decided by the repository.
        /// </summary>
        public ConsentAnnualQueryCustomResultResponseType[] GetAnnualConsentsCustom(
            IDBContext idbContext,
            int? merchantId,
            int? consentId,
            Guid? accountResponsiblePartyId
            )
        {
            using (CreditCardRepository repoCotext = new CreditCardRepository(idbContext, GetSessionUserPrmId()))
            {
                return repoCotext.GetAnnualConsentsCustom(merchantId, consentId, accountResponsiblePartyId);
            }
        }

        /// <summary>
        /// Forwards the amount, note and redirect URL to the repository and returns the URL string
        /// it builds; no amount or URL checks are done here.
        /// </summary>
        public string GetOneTimePaymentUrl(IDBContext idbContext, Guid accountResponsiblePartyId, decimal paymentAmount, string creditCardNote, string redirectUrl)
        {
            using (CreditCardRepository repoCotext = new CreditCardRepository(idbContext, GetSessionUserPrmId()))
            {
                return repoCotext.GetOneTimePaymentUrl(accountResponsiblePartyId, paymentAmount, creditCardNote, redirectUrl);
            }
        }

        /// <summary>
        /// Annual consent counterpart of GetOneTimePaymentUrl, without an amount or redirect URL.
        /// </summary>
        public string GetAnnualConsentUrl(IDBContext idbContext, Guid accountResponsiblePartyId, string creditCardNote)
        {
            using (CreditCardRepository repoCotext = new CreditCardRepository(idbContext, GetSessionUserPrmId()))
            {
                return repoCotext.GetAnnualConsentUrl(accountResponsiblePartyId, creditCardNote);
            }
        }

        /// <summary>
        /// Recurring consent counterpart of GetAnnualConsentUrl, taking the same two inputs.
        /// </summary>
        public string GetRecurringConsentUrl(IDBContext idbContext, Guid accountResponsiblePartyId, string creditCardNote)
        {
            using (CreditCardRepository repoCotext = new CreditCardRepository(idbContext, GetSessionUserPrmId()))
            {
                return repoCotext.GetRecurringConsentUrl(accountResponsiblePartyId, creditCardNote);
            }
        }

        /// <summary>
        /// Hands the raw string returned by the one time payment widget to the repository for
        /// parsing; the string is not inspected here.
        /// </summary>
        public OneTimePaymentWidgetReturnValueResponseType ParseOneTimePaymentWidgetReturnValue(IDBContext idbContext, string paymentResponseString)
        {
            using (CreditCardRepository repoCotext = new CreditCardRepository(idbContext, GetSessionUserPrmId()))
            {
                return repoCotext.ParseOneTimePaymentWidgetReturnValue(paymentResponseString);
            }
        }

        /// <summary>
        /// Same as ParseOneTimePaymentWidgetReturnValue, for the annual consent widget's return
        /// string.
        /// </summary>
        public AnnualConsentWidgetReturnValueResponseType ParseAnnualConsentWidgetReturnValue(IDBContext idbContext, string annualConsentResponseString)
        {
            using (CreditCardRepository repoCotext = new CreditCardRepository(idbContext, GetSessionUserPrmId()))
            {
                return repoCotext.ParseAnnualConsentWidgetReturnValue(annualConsentResponseString);
            }
        }

        /// <summary>
        /// Same pattern for the recurring consent widget's return string.
        /// </summary>
        public RecurringConsentWidgetReturnValueResponseType ParseRecurringConsentWidgetReturnValue(IDBContext idbContext, string recurringConsentResponseString)
        {
            using (CreditCardRepository repoCotext = new CreditCardRepository(idbContext, GetSessionUserPrmId()))
            {
                return repoCotext.ParseRecurringConsentWidgetReturnValue(recurringConsentResponseString);
            }
        }

        /// <summary>
        /// The method name ends in Prm, but it forwards to the repository's ApplyPaymentToDralano.
        /// </summary>
        public ApplyPaymentToDralanoResponseType ApplyPaymentToDralanoPrm(
            IDBContext idbContext,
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
            Guid? financialCenter = null
            )
        {
            using (CreditCardRepository repoCotext = new CreditCardRepository(idbContext, GetSessionUserPrmId()))
            {
				// All thirteen values are passed in declared order; financialCenter is null when
				// the caller omits it, and that null is forwarded as is.
				return repoCotext.ApplyPaymentToDralano(accountResponsiblePartyId, arBatchId, paymentAmount, txId, appointmentId, depositMacroId, notes, cardTypeName, paymentTypeId, isPartial, partialAuthAmount, applicationSubmittingPayment, financialCenter);
			}
        }


        /// <summary>
        /// Looks up a receipt by transaction id and deposit id for the given recipient type; the
        /// recipient type string is passed through without checks.
        /// </summary>
        public GetTransactionReceiptResponseType GetTransactionReceipt(IDBContext idbContext,
            int txId,
            Guid depositId,
            string recipientType)
        {
            using (CreditCardRepository repoCotext = new CreditCardRepository(idbContext, GetSessionUserPrmId()))
            {
                return repoCotext.GetTransactionReceipt(txId, depositId, recipientType);
            }
        }


        /// <summary>
        /// Receipt lookup keyed by an annual consent id instead of a transaction.
        /// </summary>
        public GetConsentAnnualReceiptResponseType GetConsentAnnualReceipt(
            IDBContext idbContext,
            int consentId,
            string recipientType)
        {
            using (CreditCardRepository repoCotext = new CreditCardRepository(idbContext, GetSessionUserPrmId()))
            {
                return repoCotext.GetConsentAnnualReceipt(consentId,recipientType);
            }
        }

        /// <summary>
        /// Recurring consent counterpart of GetConsentAnnualReceipt.
        /// </summary>
        public GetConsentRecurringReceiptResponseType GetConsentRecurringReceipt(
            IDBContext idbContext,
            int consentId,
            string recipientType)
        {
            using (CreditCardRepository repoCotext = new CreditCardRepository(idbContext, GetSessionUserPrmId()))
            {
                return repoCotext.GetConsentRecurringReceipt(consentId,recipientType);
            }
        }


        /// <summary>
        /// The status name and creation date range are forwarded without checking that
        /// createdOnBegin precedes createdOnEnd.
        /// </summary>
        public BatchSettleLogResponseType[] GetSettlementHistory(
            IDBContext idbContext,
            string batchSettleStatusName,
            DateTime createdOnBegin, DateTime createdOnEnd
            )
        {
            using (CreditCardRepository repoCotext = new CreditCardRepository(idbContext, GetSessionUserPrmId()))
            {
                return repoCotext.GetSettlementHistory(batchSettleStatusName, createdOnBegin, createdOnEnd);
            }
        }

        /// <summary>
        /// Nine filters are passed in declared order, including the flag limiting results to
        /// transactions without matching deposits. consentId and merchantId are plain ints, so the
        /// repository decides what zero means.
        /// </summary>
        public TransactionLogResponseType[] GetTransactions(
            IDBContext idbContext,
            string txStatusName,
            string txTypeName,
            DateTime createdOnBegin, DateTime createdOnEnd,
            string firstName, string lastName,
            bool onlyIncludeTransactionWitoutMatchingDralanoDeposits, int consentId, int merchantId)
        {
            using (CreditCardRepository repoCotext = new CreditCardRepository(idbContext, GetSessionUserPrmId()))
            {
                return repoCotext.GetTransactions(txStatusName, txTypeName, createdOnBegin, 
                    createdOnEnd, firstName, lastName, onlyIncludeTransactionWitoutMatchingDralanoDeposits, consentId, merchantId);
            }
        }

        /// <summary>
        /// Schedule lines filtered by status, due date range, consent id and schedule id, all
        /// forwarded unchanged.
        /// </summary>
        public RecurringSchedLineResponseType[] GetRecurringScheduleQuery(
            IDBContext idbContext,
            string status,
            DateTime dueOnStart,
            DateTime dueOnEnd,
            int consentId,
            int scheduleId
            )
        {
            using (CreditCardRepository repoCotext = new CreditCardRepository(idbContext, GetSessionUserPrmId()))
            {
                return repoCotext.GetRecurringScheduleQuery(status, dueOnStart, dueOnEnd, consentId, scheduleId);
            }
        }

        /// <summary>
        /// Transactions belonging to one settlement batch log, narrowed by the given status and
        /// type names.
        /// </summary>
        public TransactionLogResponseType[] GetSettlementHistoryDetail(IDBContext idbContext, int batchLogId, string txStatusName, string txTypeName)
        {
            using (CreditCardRepository repoCotext = new CreditCardRepository(idbContext, GetSessionUserPrmId()))
            {
                return repoCotext.GetSettlementHistoryDetail(batchLogId, txStatusName, txTypeName);
            }
        }

        /// <summary>
        /// paymentTypeId is a string here, while ApplyPaymentToDralanoPrm takes it as a Guid, so
        /// callers must supply the matching form.
        /// </summary>
        public ConsentAnnualProcessPaymentResponseType ConsentAnnualProcessPayment(
            IDBContext idbContext,
            Guid accountResponsiblePartyId,
            Guid appointmentId,
            Guid depositMacroId,
            Guid arBatchId,
            Guid financialCenterId,
            int consentId,
            decimal paymentAmount,
            string cardNameDralano,
            string paymentTypeId,
            string creditCardNote,
			int applicationSubmittingPayment)
        {
            using (CreditCardRepository repoCotext = new CreditCardRepository(idbContext, GetSessionUserPrmId()))
            {
                // The eleven values reach the repository in declared order, so depositMacroId
                // precedes arBatchId here, unlike in ApplyPaymentToDralanoPrm.
                return repoCotext.ConsentAnnualProcessPayment(
                    accountResponsiblePartyId, appointmentId,
                    depositMacroId,arBatchId, financialCenterId, consentId, paymentAmount, 
                    cardNameDralano, paymentTypeId, creditCardNote, applicationSubmittingPayment);
            }
        }

        /// <summary>
        /// Builds a settlement batch from the given transaction ids; the list is handed over as is,
        /// so its contents and any duplicates are handled by the repository.
        /// </summary>
        public CreateSettlementBatchSelectiveResponseType CreateSettlementBatchSelective(
                            IDBContext idbContext,
            List<int> transactions)
        {
            using (CreditCardRepository repoCotext = new CreditCardRepository(idbContext, GetSessionUserPrmId()))
            {
                return repoCotext.CreateSettlementBatchSelective(transactions);
            }
        }

        /// <summary>
        /// Forwards all ten consent filters; the date, name, type and id values are not normalized
        /// here.
        /// </summary>
        public ConsentGeneralResponseType[] GetConsentGeneral(
            IDBContext idbContext,
            DateTime startDate, DateTime endDate,
            DateTime createdOn,
            string accountHolderLastName, string accountHolderFirstName,
            string consentType, int consentId, string rpgId,
            bool displayCancelled,
            bool displayExpired)
        {
            using (CreditCardRepository repoCotext = new CreditCardRepository(idbContext, GetSessionUserPrmId()))
            {
                return repoCotext.GetConsentGeneral(startDate, endDate, createdOn,
                    accountHolderLastName, accountHolderFirstName, consentType, consentId, rpgId,
                    displayCancelled, displayExpired);
            }
        }

        /// <summary>
        /// Full detail of one annual consent, looked up by id.
        /// </summary>
        public GetConsentAnnualFullDetailResponseType GetConsentAnnualFullDetail(
            IDBContext idbContext,
            int consentId)
        {
            using (CreditCardRepository repoCotext = new CreditCardRepository(idbContext, GetSessionUserPrmId()))
            {
                return repoCotext.GetConsentAnnualFullDetail(consentId);
            }
        }

        /// <summary>
        /// Cancels one annual consent by id and returns the repository's response.
        /// </summary>
        public CancelConsentAnnualResponseType CancelConsentAnnual(
            IDBContext idbContext,
            int consentId)
        {
            using (CreditCardRepository repoCotext = new CreditCardRepository(idbContext, GetSessionUserPrmId()))
            {
                return repoCotext.CancelConsentAnnual(consentId);
            }
        }

        ///////////////////// CONSENT RECURRING /////////////////////
        public GetConsentRecurringFullDetailResponseType GetConsentRecurringFullDetail(
            IDBContext idbContext,
            int consentId)
        {
            // Recurring consent detail lookup, following the same pattern as the annual one.
            using (CreditCardRepository repoCotext = new CreditCardRepository(idbContext, GetSessionUserPrmId()))
            {
                return repoCotext.GetConsentRecurringFullDetail(consentId);
            }
        }

        public CancelConsentRecurringResponseType CancelConsentRecurring(
            IDBContext idbContext,
            int consentId)
        {
            using (CreditCardRepository repoCotext = new CreditCardRepository(idbContext, GetSessionUserPrmId()))
            {
                // Cancels one recurring consent by id.
                return repoCotext.CancelConsentRecurring(consentId);
            }
        }

        /// <summary>
        /// Changes the amount and due date of one schedule line and returns the repository's
        /// schedule line response.
        /// </summary>
        public RecurringSchedLineResponseType ModifyRecurringSchedule(
            IDBContext idbContext,
            int scheduleId,
            decimal paymentAmount,
            DateTime dueDate)
        {
            using (CreditCardRepository repoCotext = new CreditCardRepository(idbContext, GetSessionUserPrmId()))
            {
                return repoCotext.ModifyRecurringSchedule(scheduleId, paymentAmount, dueDate);
            }
        }

        /// <summary>
        /// Cancels a single schedule line by its id, whereas CancelConsentRecurring takes a consent
        /// id.
        /// </summary>
        public CancelRecurringScheduleResponseType CancelRecurringSchedule(
            IDBContext idbContext,
            int schedId)
        {
            using (CreditCardRepository repoCotext = new CreditCardRepository(idbContext, GetSessionUserPrmId()))
            {
                return repoCotext.CancelRecurringSchedule(schedId);
            }
        }

        /// <summary>
        /// Expiry month and year, contact and service details, day count and lifetime limit all go
        /// to the repository unchanged, with no range checks on month or year here.
        /// </summary>
        public ModifyConsentAnnualResponseType ModifyConsentAnnual(
            IDBContext idbContext,
            int consentId,
            int expMonth,
            int expYear,
            string email,
            string zipCode,
            string serviceDescription,
            int numDays,
            decimal limitLifeTime)
        {
            using (CreditCardRepository repoCotext = new CreditCardRepository(idbContext, GetSessionUserPrmId()))
            {
                return repoCotext.ModifyConsentAnnual(consentId, expMonth, expYear, email, zipCode, serviceDescription, numDays, limitLifeTime);
            }
        }

        /// <summary>
        /// Recurring counterpart of ModifyConsentAnnual, without the day count and lifetime limit.
        /// </summary>
        public ModifyConsentRecurringResponseType ModifyConsentRecurring(
            IDBContext idbContext,
            int consentId,
            int expMonth,
            int expYear,
            string email,
            string zipCode,
            string serviceDescription)
        {
            using (CreditCardRepository repoCotext = new CreditCardRepository(idbContext, GetSessionUserPrmId()))
            {
                return repoCotext.ModifyConsentRecurring(consentId, expMonth, expYear, email, zipCode, serviceDescription);
            }
        }

        /// <summary>
        /// Status of one transaction, looked up by its integer id.
        /// </summary>
        public GetTransactionStatusResponseType GetTransactionStatus(
            IDBContext idbContext,
            int transactionId)
        {
            using (CreditCardRepository repoCotext = new CreditCardRepository(idbContext, GetSessionUserPrmId()))
            {
                return repoCotext.GetTransactionStatus(transactionId);
            }
        }

        /// <summary>
        /// Voids by deposit GUID, not by the integer transaction id used by GetTransactionStatus.
        /// </summary>
        public TransactionVoidResponseType TransactionVoid(
            IDBContext idbContext,
            Guid depositId)
        {
            using (CreditCardRepository repoCotext = new CreditCardRepository(idbContext, GetSessionUserPrmId()))
            {
                return repoCotext.TransactionVoid(depositId);
            }
        }

        /// <summary>
        /// userPrmPersonId is a filter passed to the repository and is separate from the session
        /// user id used to build it.
        /// </summary>
        public ServiceCallsAndErrorHistoryResponseType[] GetServiceCallsAndErrorHistory(IDBContext idbContext,
            DateTime submitDateStart,
            DateTime submitDateEnd,
            bool includeOnlyErrors,
            bool includeErrors,
            Guid userPrmPersonId,
            string remoteSessionId,
            Guid creditCardServiceCallId)
        {
            using (CreditCardRepository repoCotext = new CreditCardRepository(idbContext, GetSessionUserPrmId()))
            {
                return repoCotext.GetServiceCallsAndErrorHistory(submitDateStart, submitDateEnd, includeOnlyErrors, includeErrors, userPrmPersonId, remoteSessionId, creditCardServiceCallId);
            }
        }

        /// <summary>
        /// Error log entries for a single error log id, returned as an array.
        /// </summary>
        public CreditCardErrorLogResponseType[] GetCreditCardErrorLog(IDBContext idbContext, 
            Guid errorLogId)
        {
            using (CreditCardRepository repoCotext = new CreditCardRepository(idbContext, GetSessionUserPrmId()))
            {
                return repoCotext.GetCreditCardErrorLog(errorLogId);
            }
        }

        /// <summary>
        /// Service call records for a single service call id, returned as an array.
        /// </summary>
        public CreditCardServiceCallResponseType[] GetCreditCardServiceCall(IDBContext idbContext, 
            Guid creditCardServiceCallId)
        {
            using (CreditCardRepository repoCotext = new CreditCardRepository(idbContext, GetSessionUserPrmId()))
            {
                return repoCotext.GetCreditCardServiceCall(creditCardServiceCallId);
            }
        }

        /// <summary>
        /// personId is the caller's argument and is forwarded separately from the session user id
        /// given to the repository constructor.
        /// </summary>
        public GetNewSessionKeyResponseType GetNewSessionKey(IDBContext idbContext, Guid personId)
        {
            using (CreditCardRepository repoCotext = new CreditCardRepository(idbContext, GetSessionUserPrmId()))
            {
                return repoCotext.GetNewSessionKey(personId);
            }
        }
    }
}
