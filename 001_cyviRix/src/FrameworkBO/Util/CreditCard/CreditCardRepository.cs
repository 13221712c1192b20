/*
 * Wraps a remote credit-card service behind one repository object. Each public method builds an
 * `AppServerCreditCardRequest` for a named command, fills that command's input-argument section,
 * and sends it through `ProcessCreditCardRequest`, which returns one section of the server's
 * results. Every request carries the caller's user id and a session id generated once per
 * instance. Two flags gate the calls: one is loaded from product parameters when the context
 * constructor runs, and the other is also updated from authentication errors the server reports.
 * Failed requests become `CreditCardException`, or `CreditCardAuthenticationException` when the
 * server flags an authentication error; `Dispose` drops the context and processor references.
 */
using FrameworkBO.Util.CreditCard.RequestResponseSchema;
using cyviRix.Framework.Interfaces;
using cyviRix.Framework.Reporting;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using Neo.Core.Qualifiers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using AppServerCreditCardRequest = FrameworkBO.Util.CreditCard.RequestResponseSchema.AppServerCreditCardRequest;

namespace FrameworkBO.Util.CreditCard
{
    /// <summary>
    /// Repository that turns typed method calls into service commands and typed responses back. Its
    /// state is the database context, the request processor and the two availability flags; the
    /// flags persist across calls, so one authentication failure affects later calls on the same
    /// instance.
    /// </summary>
    public class CreditCardRepository: ICreditCardRepo, IDisposable
    {
        /// <summary>
        /// Database context handed to the request processor on every call and used once by the
        /// constructor to read the availability parameters.
        /// </summary>
        IDBContext _idbContext;

        /// <summary>
        /// Sends serialized request messages and returns the response message; created only by the
        /// context constructor.
        /// </summary>
        ProcessClientRequest _processClientRequest;

        /// <summary>
        /// Whether credit-card processing is switched on; starts true but the context constructor
        /// overwrites it in every branch of `RetrieveIsServiceAvailableFlags`.
        /// </summary>
        bool _isServiceEnabled = true;

        /// <summary>
        /// True only when processing is enabled and no authentication error is recorded. For
        /// example, enabled = true with an authentication error = true gives false, and the checked
        /// calls then throw before contacting the server.
        /// </summary>
        public bool IsCreditCardServiceAvailable
        {
            get { return _isServiceEnabled && !_isAuthenticationError; }
        }

        /// <summary>
        /// Starts true, so an instance built with the parameterless constructor reports the service
        /// as unavailable. The context constructor replaces it from the database, and
        /// `NewCreditCardException` replaces it after every failed server response.
        /// </summary>
        bool _isAuthenticationError = true;

        /// <summary>
        /// User id stamped onto every outgoing request; stays `Guid.Empty` when the parameterless
        /// constructor is used.
        /// </summary>
        Guid _userPrmUid = Guid.Empty;

        /// <summary>
        /// Generated once per instance, so all requests from one repository share the same remote
        /// session id, and a new repository gets a new one.
        /// </summary>
        Guid _remoteSessionId = Guid.NewGuid();

        /// <summary>
        /// Leaves the context and processor null and both flags at their initial true values, so
        /// `IsCreditCardServiceAvailable` is false and every availability-checked call throws the
        /// authentication exception.
        /// </summary>
        public CreditCardRepository()
        {
        }

        /// <summary>
        /// The context must be assigned before `RetrieveIsServiceAvailableFlags` runs, because that
        /// method queries through `_idbContext`. The flags are therefore known before any request
        /// method is called.
        /// </summary>
        public CreditCardRepository(IDBContext idbContext, Guid userPrmUid)
        {
            _userPrmUid = userPrmUid;
            _idbContext = idbContext;

            _processClientRequest = new ProcessClientRequest();

            RetrieveIsServiceAvailableFlags();
        }

        /// <summary>
        /// Only drops the two references; it does not dispose the context itself. A request method
        /// called after this reaches a null processor.
        /// </summary>
        public void Dispose()
        {
            _processClientRequest = null;
            _idbContext = null;
        }


        #region ## CreditCard Service ##

        /// <summary>
        /// Asks which annual consents exist for one account responsible party. The party id travels
        /// as its string form, as it does in every method that takes a party id.
        /// </summary>
        public AreConsentAnnualsOnFileResultResponseType[] AreConsentAnnualsOnFile(Guid accountResponsiblePartyId)
        {
            using (var request = new AppServerCreditCardRequest("AreConsentAnnualsOnFile"))
            {
                request.ClientRequest.InputArguments.AreConsentAnnualsOnFile.AccountResponsiblePartyUid = accountResponsiblePartyId.ToString();

                // The `using` block disposes the request even when this call throws a credit-card
                // exception.
                ResultsType results = ProcessCreditCardRequest(request);
                // A null result list is replaced by an empty array, so callers can enumerate the
                // result without a null check.
                return results.AreConsentAnnualsOnFile.Results ?? new AreConsentAnnualsOnFileResultResponseType[] { };
            }
        }

        /// <summary>
        /// Single-answer form of the consent check; a null result section is replaced by a new
        /// empty response object rather than returned as null.
        /// </summary>
        public IsConsentAnnualOnFileResponseType IsConsentAnnualOnFile(Guid accountResponsiblePartyId)
        {
            using (var request = new AppServerCreditCardRequest("IsConsentAnnualOnFile"))
            {
                request.ClientRequest.InputArguments.IsConsentAnnualOnFile.AccountResponsiblePartyUid = accountResponsiblePartyId.ToString();

                ResultsType results = ProcessCreditCardRequest(request);
                return results.IsConsentAnnualOnFile ?? new IsConsentAnnualOnFileResponseType();
            }
        }

        /// <summary>
        /// Queries annual consents by optional merchant, consent and party, and records each step
        /// in a child workflow log created from the optional parent log. A null at any level of the
        /// result chain yields an empty array, with the level that was null written to the log.
        /// Exceptions thrown by `ProcessCreditCardRequest` are not caught here, so they reach the
        /// caller with no result entry logged.
        /// </summary>
        public ConsentAnnualQueryCustomResultResponseType[] GetAnnualConsentsCustom(int? merchantId, int? consentId, Guid? accountResponsiblePartyId, WorkflowLog workflowLog = null)
        {
            WorkflowLog subLog = WorkflowLog.Create("CreditCardRepository.GetAnnualConsentsCustom", workflowLog);

            List<ConsentAnnualQueryCustomResultResponseType> consentAnnualList =
                new List<ConsentAnnualQueryCustomResultResponseType>();

            using (var request = new AppServerCreditCardRequest("ConsentAnnualQueryCustom"))
            {
                // The logged values match what is sent below, so the log shows the substituted
                // numbers rather than null.
                subLog.Add($"merchantId ?? -1: {merchantId ?? -1}");
                subLog.Add($"consentId ?? -2: {consentId ?? -2}");

                // Missing ids are sent as fixed numbers: a null merchant becomes -1 and a null
                // consent becomes -2. For example, `merchantId` = null and `consentId` = 7 send
                // `MerchId` -1 and `ConsentId` 7.
                request.ClientRequest.InputArguments.ConsentAnnualQueryCustom.MerchId = merchantId ?? -1;
                request.ClientRequest.InputArguments.ConsentAnnualQueryCustom.ConsentId = consentId ?? -2;
                // The party filter is set only when a value is supplied; otherwise the field keeps
                // whatever the request schema starts with.
                if (accountResponsiblePartyId.HasValue)
                {
                    subLog.Add($"accountResponsiblePartyId.Value: {accountResponsiblePartyId.Value}");
                    request.ClientRequest.InputArguments.ConsentAnnualQueryCustom.AccountResponsiblePartyUid = accountResponsiblePartyId.Value.ToString();
                }
                subLog.Add("Call ProcessCreditCardRequest");
                var results = ProcessCreditCardRequest(request);
                // Success only means the request succeeded; the results object and its sections
                // may still be null, so each level is tested in turn.
                if (results == null)
                {
                    subLog.Add("Results Returned Null");
                }
                else if (results.ConsentAnnualQueryCustom == null)
                {
                    subLog.Add("results.ConsentAnnualQueryCustom Returned Null");
                }
                else if (results.ConsentAnnualQueryCustom.Results == null)
                {
                    subLog.Add("results.ConsentAnnualQueryCustom.Results Returned Null");
                }
                else
                {
                    subLog.Add($"results.ConsentAnnualQueryCustom.Results Count: {results.ConsentAnnualQueryCustom.Results.Count()}");
                    // The results are copied into the local list, so the returned array does not
                    // share storage with the response object.
                    consentAnnualList.AddRange(results.ConsentAnnualQueryCustom.Results);
                }
            }
            // Reached on every path that does not throw, so the method returns an empty array
            // rather than null.
            return consentAnnualList.ToArray();
        }

        /// <summary>
        /// Returns the encrypted URL for a one-time payment page. Unlike the annual and recurring
        /// consent URL methods, the note here is sent exactly as given, without HTML encoding.
        /// </summary>
        public string GetOneTimePaymentUrl(Guid accountResponsiblePartyId, decimal paymentAmount, string creditCardNote, string redirectUrl)
        {
            using (var request = new AppServerCreditCardRequest("GetOneTimePaymentEncryptedURL"))
            {
                request.ClientRequest.InputArguments.GetOneTimePaymentUrl.PaymentAmount = paymentAmount;
                request.ClientRequest.InputArguments.GetOneTimePaymentUrl.AccountResponsiblePartyUid = accountResponsiblePartyId.ToString();
                request.ClientRequest.InputArguments.GetOneTimePaymentUrl.RedirectURL = redirectUrl;
                request.ClientRequest.InputArguments.GetOneTimePaymentUrl.CreditCardNote = creditCardNote;

                ResultsType results = ProcessCreditCardRequest(request);
                return results.GetOneTimePaymentUrl.URL;
            }
        }

        /// <summary>
        /// Returns the encrypted URL for an annual consent page; only the party id and the encoded
        /// note are sent.
        /// </summary>
        public string GetAnnualConsentUrl(Guid accountResponsiblePartyId, string creditCardNote)
        {
            using (var request = new AppServerCreditCardRequest("GetAnnualConsentEncryptedURL"))
            {
                request.ClientRequest.InputArguments.GetAnnualConsentUrl.AccountResponsiblePartyUid = accountResponsiblePartyId.ToString();
                // The note is HTML-encoded before sending. A note that already contains entities
                // is encoded a second time. For example, "&amp;" becomes "&amp;amp;".
                request.ClientRequest.InputArguments.GetAnnualConsentUrl.CreditCardNote = HttpUtility.HtmlEncode(creditCardNote);

                ResultsType results = ProcessCreditCardRequest(request);
                return results.GetAnnualConsentUrl.URL;
            }
        }

        /// <summary>
        /// Recurring counterpart of `GetAnnualConsentUrl`; the note is HTML-encoded the same way,
        /// with the same double-encoding of existing entities.
        /// </summary>
        public string GetRecurringConsentUrl(Guid accountResponsiblePartyId, string creditCardNote)
        {
            using (var request = new AppServerCreditCardRequest("GetRecurringConsentEncryptedURL"))
            {
                request.ClientRequest.InputArguments.GetRecurringConsentUrl.AccountResponsiblePartyUid = accountResponsiblePartyId.ToString();
                request.ClientRequest.InputArguments.GetRecurringConsentUrl.CreditCardNote = HttpUtility.HtmlEncode(creditCardNote);

                ResultsType results = ProcessCreditCardRequest(request);
                return results.GetRecurringConsentUrl.URL;
            }
        }

        /// <summary>
        /// Parsing of the delimited string returned by the payment widget happens on the server;
        /// this method only forwards the string and returns the parsed section.
        /// </summary>
        public OneTimePaymentWidgetReturnValueResponseType ParseOneTimePaymentWidgetReturnValue(string paymentResponseString)
        {
            using (var request = new AppServerCreditCardRequest("ParseOneTimePaymentWidgetReturnValue"))
            {
                request.ClientRequest.InputArguments.OneTimePaymentWidgetReturnValue.DelimitedPaymentResponse = paymentResponseString;

                ResultsType results = ProcessCreditCardRequest(request);
                return results.OneTimePaymentWidgetReturnValue;
            }
        }

        /// <summary>
        /// Same server-side parsing as the one-time payment variant. The consent string is placed
        /// in the field named `DelimitedPaymentResponse`.
        /// </summary>
        public AnnualConsentWidgetReturnValueResponseType ParseAnnualConsentWidgetReturnValue(string annualConsentResponseString)
        {
            using (var request = new AppServerCreditCardRequest("ParseAnnualConsentWidgetReturnValue"))
            {
                request.ClientRequest.InputArguments.AnnualConsentWidgetReturnValue.DelimitedPaymentResponse = annualConsentResponseString;

                ResultsType results = ProcessCreditCardRequest(request);
                return results.AnnualConsentWidgetReturnValue;
            }
        }

        /// <summary>
        /// Recurring-consent variant of the widget parsing; it uses the same
        /// `DelimitedPaymentResponse` field.
        /// </summary>
        public RecurringConsentWidgetReturnValueResponseType ParseRecurringConsentWidgetReturnValue(string recurringConsentResponseString)
        {
            using (var request = new AppServerCreditCardRequest("ParseRecurringConsentWidgetReturnValue"))
            {
                request.ClientRequest.InputArguments.RecurringConsentWidgetReturnValue.DelimitedPaymentResponse = recurringConsentResponseString;

                ResultsType results = ProcessCreditCardRequest(request);
                return results.RecurringConsentWidgetReturnValue;
            }
        }

        /// <summary>
        /// Records a card payment using the shorter argument set. The caller decides whether the
        /// transaction history is updated; batch, appointment, deposit macro, card type and
        /// financial center are not set.
        /// </summary>
        public ApplyPaymentToDralanoResponseType ApplyPaymentToDralano(Guid accountResponsiblePartyId, decimal paymentAmount, bool isPartial, decimal partialAuthAmount, int txId, bool updateCreditCardTransactionHistory, string notes, int applicationSubmittingPayment, Guid paymentTypeUid)
        {
            using (var request = new AppServerCreditCardRequest("ApplyPaymentToDralano"))
            {
                request.ClientRequest.InputArguments.ApplyPaymentToDralano.AccountResponsiblePartyUid = accountResponsiblePartyId.ToString();
                request.ClientRequest.InputArguments.ApplyPaymentToDralano.PaymentAmount = paymentAmount;
                request.ClientRequest.InputArguments.ApplyPaymentToDralano.IsPartial = isPartial;
                request.ClientRequest.InputArguments.ApplyPaymentToDralano.PartialAuthAmount = partialAuthAmount;
                request.ClientRequest.InputArguments.ApplyPaymentToDralano.TxID = txId;
                request.ClientRequest.InputArguments.ApplyPaymentToDralano.UpdateCreditCardTransactionHistory = updateCreditCardTransactionHistory;
                request.ClientRequest.InputArguments.ApplyPaymentToDralano.Notes = notes;
                request.ClientRequest.InputArguments.ApplyPaymentToDralano.ApplicationSubmittingPayment = applicationSubmittingPayment;
                request.ClientRequest.InputArguments.ApplyPaymentToDralano.PaymentTypeUid = paymentTypeUid.ToString();

                ResultsType results = ProcessCreditCardRequest(request);
                return results.ApplyPaymentToDralano;
            }
        }

        /// <summary>
        /// Fuller overload of the same command. It adds batch, appointment, deposit macro, card
        /// type and financial center, and always asks for the transaction history to be updated.
        /// </summary>
        public ApplyPaymentToDralanoResponseType ApplyPaymentToDralano(Guid accountResponsiblePartyId, Guid arBatchId, decimal paymentAmount, int txId, Guid appointmentId, Guid depositMacroId, string notes, string cardTypeName, Guid paymentTypeId, bool isPartial, decimal partialAuthAmount, int applicationSubmittingPayment, Guid? financialCenter)
        {
            using (var request = new AppServerCreditCardRequest("ApplyPaymentToDralano"))
            {
                request.ClientRequest.InputArguments.ApplyPaymentToDralano.AccountResponsiblePartyUid = accountResponsiblePartyId.ToString();
                request.ClientRequest.InputArguments.ApplyPaymentToDralano.ARBatchUid = arBatchId.ToString();
                request.ClientRequest.InputArguments.ApplyPaymentToDralano.PaymentAmount = paymentAmount;
                request.ClientRequest.InputArguments.ApplyPaymentToDralano.TxID = txId;
                request.ClientRequest.InputArguments.ApplyPaymentToDralano.AppointmentUid = appointmentId.ToString();
                request.ClientRequest.InputArguments.ApplyPaymentToDralano.DepositMacroUid = depositMacroId.ToString();
                request.ClientRequest.InputArguments.ApplyPaymentToDralano.Notes = notes;
                request.ClientRequest.InputArguments.ApplyPaymentToDralano.CardTypeName = cardTypeName;
                request.ClientRequest.InputArguments.ApplyPaymentToDralano.PaymentTypeUid = paymentTypeId.ToString();
                request.ClientRequest.InputArguments.ApplyPaymentToDralano.IsPartial = isPartial;
                request.ClientRequest.InputArguments.ApplyPaymentToDralano.PartialAuthAmount = partialAuthAmount;
                request.ClientRequest.InputArguments.ApplyPaymentToDralano.ApplicationSubmittingPayment = applicationSubmittingPayment;
                // Fixed to true here, unlike the shorter overload, where the caller supplies it.
                request.ClientRequest.InputArguments.ApplyPaymentToDralano.UpdateCreditCardTransactionHistory = true;
                // An absent financial center is sent as null. A present one uses the nullable's
                // `ToString`, which yields the GUID's string form.
                request.ClientRequest.InputArguments.ApplyPaymentToDralano.FinancialCenterUid = financialCenter.HasValue? financialCenter.ToString() : null;
                

                ResultsType results = ProcessCreditCardRequest(request);
                return results.ApplyPaymentToDralano;
            }
        }

        /// <summary>
        /// Looks up a receipt by transaction id alone; the deposit and recipient fields of the
        /// `_DS` command stay unset.
        /// </summary>
        public GetTransactionReceiptResponseType GetTransactionReceipt(int txId)
        {
            using (var request = new AppServerCreditCardRequest("GetTransactionReceipt_DS"))
            {
                request.ClientRequest.InputArguments.GetTransactionReceipt_DS.TxID = txId;

                ResultsType results = ProcessCreditCardRequest(request);
                return results.GetTransactionReceipt_DS;
            }
        }

        /// <summary>
        /// Same command as the one-argument overload, but it also sends the deposit id and the
        /// recipient text exactly as given.
        /// </summary>
        public GetTransactionReceiptResponseType GetTransactionReceipt(int txId, Guid depositId, string recipientType)
        {
            using (var request = new AppServerCreditCardRequest("GetTransactionReceipt_DS"))
            {
                request.ClientRequest.InputArguments.GetTransactionReceipt_DS.TxID = txId;
                request.ClientRequest.InputArguments.GetTransactionReceipt_DS.DepositUid = depositId.ToString();
                request.ClientRequest.InputArguments.GetTransactionReceipt_DS.RecipientEnumText = recipientType;

                ResultsType results = ProcessCreditCardRequest(request);
                return results.GetTransactionReceipt_DS;
            }
        }


        /// <summary>
        /// Fetches the receipt for an annual consent, addressed to the recipient named by
        /// `recipientType`.
        /// </summary>
        public GetConsentAnnualReceiptResponseType GetConsentAnnualReceipt(int consentId, string recipientType)
        {
            using (var request = new AppServerCreditCardRequest("GetConsentAnnualReceipt_DS"))
            {
                request.ClientRequest.InputArguments.GetConsentAnnualReceipt_DS.ConsentID = consentId;
                request.ClientRequest.InputArguments.GetConsentAnnualReceipt_DS.RecipientEnumText = recipientType;

                ResultsType results = ProcessCreditCardRequest(request);
                return results.GetConsentAnnualReceipt_DS;
            }
        }

        /// <summary>
        /// Recurring-consent counterpart of `GetConsentAnnualReceipt`, with the same two inputs.
        /// </summary>
        public GetConsentRecurringReceiptResponseType GetConsentRecurringReceipt(int consentId, string recipientType)
        {
            using (var request = new AppServerCreditCardRequest("GetConsentRecurringReceipt_DS"))
            {
                request.ClientRequest.InputArguments.GetConsentRecurringReceipt_DS.ConsentID = consentId;
                request.ClientRequest.InputArguments.GetConsentRecurringReceipt_DS.RecipientEnumText = recipientType;

                ResultsType results = ProcessCreditCardRequest(request);
                return results.GetConsentRecurringReceipt_DS;
            }
        }

        /// <summary>
        /// Returns the `BatchSettleLog` array from the result section directly, with no
        /// substitution for a missing list.
        /// </summary>
        public BatchSettleLogResponseType[] GetSettlementHistory(string batchSettleStatusName, DateTime createdOnBegin, DateTime createdOnEnd)
        {
            using (var request = new AppServerCreditCardRequest("GetSettlementHistory"))
            {
                request.ClientRequest.InputArguments.GetSettlementHistory.BatchSettleStatusName = batchSettleStatusName;
                request.ClientRequest.InputArguments.GetSettlementHistory.CreatedOnBegin = createdOnBegin;
                request.ClientRequest.InputArguments.GetSettlementHistory.CreatedOnEnd = createdOnEnd;

                ResultsType results = ProcessCreditCardRequest(request);
                return results.GetSettlementHistory.BatchSettleLog;
            }
        }

        /// <summary>
        /// Every filter is passed through unchanged. `consentId` and `merchantId` are non-nullable,
        /// so they are always sent, including zero.
        /// </summary>
        public TransactionLogResponseType[] GetTransactions(string txStatusName, string txTypeName, DateTime createdOnBegin, DateTime createdOnEnd, string firstName, string lastName, bool onlyIncludeTransactionWitoutMatchingDralanoDeposits, int consentId, int merchantId)
        {
            using (var request = new AppServerCreditCardRequest("GetTransactions"))
            {
                request.ClientRequest.InputArguments.GetTransactions.TxStatusName = txStatusName;
                request.ClientRequest.InputArguments.GetTransactions.TxTypeName = txTypeName;
                request.ClientRequest.InputArguments.GetTransactions.CreatedOnBegin = createdOnBegin;
                request.ClientRequest.InputArguments.GetTransactions.CreatedOnEnd = createdOnEnd;
                request.ClientRequest.InputArguments.GetTransactions.FirstName = firstName;
                request.ClientRequest.InputArguments.GetTransactions.LastName = lastName;
                request.ClientRequest.InputArguments.GetTransactions.LastName = lastName;
                request.ClientRequest.InputArguments.GetTransactions.OnlyIncludeTransactionsWithoutMatchingDralanoDeposits = onlyIncludeTransactionWitoutMatchingDralanoDeposits;
                request.ClientRequest.InputArguments.GetTransactions.ConsentId = consentId;
                request.ClientRequest.InputArguments.GetTransactions.MerchantId = merchantId;

                ResultsType results = ProcessCreditCardRequest(request);
                return results.GetTransactions.TransactionLog;
            }
        }

        /// <summary>
        /// Queries recurring schedule lines by status, due-date range, consent and schedule; the
        /// date parameters map onto `DueDateStart` and `DueDateEnd`.
        /// </summary>
        public RecurringSchedLineResponseType[] GetRecurringScheduleQuery(string status, DateTime dueOnStart, DateTime dueOnEnd, int consentId, int scheduleId)
        {
            using (var request = new AppServerCreditCardRequest("GetRecurringScheduleQuery"))
            {
                request.ClientRequest.InputArguments.GetRecurringScheduleQuery.Status = status;
                request.ClientRequest.InputArguments.GetRecurringScheduleQuery.DueDateStart = dueOnStart;
                request.ClientRequest.InputArguments.GetRecurringScheduleQuery.DueDateEnd = dueOnEnd;
                request.ClientRequest.InputArguments.GetRecurringScheduleQuery.ConsentID = consentId;
                request.ClientRequest.InputArguments.GetRecurringScheduleQuery.SchedID = scheduleId;

                ResultsType results = ProcessCreditCardRequest(request);
                return results.GetRecurringScheduleQuery.RecurringSchedLine;
            }
        }

        /// <summary>
        /// Lists the transactions in one settlement batch, optionally narrowed by status and type
        /// names.
        /// </summary>
        public TransactionLogResponseType[] GetSettlementHistoryDetail(int batchLogId, string txStatusName, string txTypeName)
        {
            using (var request = new AppServerCreditCardRequest("GetSettlementHistoryDetail"))
            {
                request.ClientRequest.InputArguments.GetSettlementHistoryDetail.BatchLogID = batchLogId;
                request.ClientRequest.InputArguments.GetSettlementHistoryDetail.TxStatusName = txStatusName;
                request.ClientRequest.InputArguments.GetSettlementHistoryDetail.TxTypeName = txTypeName;

                ResultsType results = ProcessCreditCardRequest(request);
                return results.GetSettlementHistoryDetail.TransactionLog;
            }
        }


        /// <summary>
        /// Runs the recurring scheduled payment job. This method does not use
        /// `ProcessCreditCardRequest` but repeats its steps: the availability gate, stamping the
        /// user and session ids, and sending the request. It also treats errors reported inside the
        /// job's own result section as failure, even when the request as a whole succeeded.
        /// </summary>
        public void RecurringScheduledPaymentsJob(DateTime runDate, int merchId, Guid defaultBatchUserId)
        {
            // This call always checks availability; it has no option to skip the gate.
            if (!IsCreditCardServiceAvailable)
            {
                throw NewCreditCardAuthenticationException();
            }

            using (var request = new AppServerCreditCardRequest("RecurringScheduledPaymentsJob"))
            {
                request.ClientRequest.UserPRMUid = _userPrmUid.ToString();
                request.ClientRequest.RemoteSessionId = _remoteSessionId.ToString();

                request.ClientRequest.InputArguments.RecurringScheduledPaymentsJob.Date = runDate;
                request.ClientRequest.InputArguments.RecurringScheduledPaymentsJob.MerchID = merchId;
                request.ClientRequest.InputArguments.RecurringScheduledPaymentsJob.DefaultBatchUserUid = defaultBatchUserId.ToString();

                // The processor fills `ResponseMessage`, and `IsSuccess` and `ServerResponse` on
                // the request are read after this point.
                request.ResponseMessage = _processClientRequest.ProcessRequest(_idbContext, request.RequestMessage);

                // The `&&` short-circuits, so the job section is read only after the request
                // reports success.
                if (request.IsSuccess
                    && (!request.ServerResponse.Results.RecurringScheduledPaymentsJob.HasErrors))
                {
                    return;
                }

                // A failed request and a job result with `HasErrors` both end here. In both cases
                // the authentication flag is reset from the response's error.
                throw NewCreditCardException(request.ServerResponse);
            }
        }

        /// <summary>
        /// Returns the pending payments for a party as the raw result array.
        /// </summary>
        public PendingPaymentResponseType[] GetPendingPayments(Guid accountResponsiblePartyId)
        {
            using (var request = new AppServerCreditCardRequest("GetPendingPayments"))
            {
                request.ClientRequest.InputArguments.GetPendingPayments.AccountResponsiblePartyUid = accountResponsiblePartyId.ToString();

                ResultsType results = ProcessCreditCardRequest(request);
                return results.GetPendingPayments.Results;
            }
        }

        /// <summary>
        /// Charges an annual consent and returns the resulting deposit id instead of the full
        /// response. Appointment and deposit macro are sent as empty GUIDs, and `cardType` defaults
        /// to an empty string.
        /// </summary>
        public Guid ConsentAnnualProcessPaymentReturnDepositId(Guid accountResponsiblePartyId, int consentId,
            int processAsMerchantId, decimal paymentAmount, int applicationSubmittingPayment, Guid arBatchId,
            string cardType = "")
        {
            using (var request = new AppServerCreditCardRequest("ConsentAnnualProcessPayment"))
            {
                request.ClientRequest.InputArguments.ConsentAnnualProcessPayment.AccountResponsiblePartyUid
                    = accountResponsiblePartyId.ToString();
                request.ClientRequest.InputArguments.ConsentAnnualProcessPayment.ConsentId = consentId;
                request.ClientRequest.InputArguments.ConsentAnnualProcessPayment.MerchantId = processAsMerchantId;
                request.ClientRequest.InputArguments.ConsentAnnualProcessPayment.PaymentAmount = paymentAmount;
                request.ClientRequest.InputArguments.ConsentAnnualProcessPayment.ApplicationSubmittingPayment =
                    applicationSubmittingPayment;
                request.ClientRequest.InputArguments.ConsentAnnualProcessPayment.ARBatchUid = arBatchId.ToString();
                // `Guid.Empty.ToString()` is the all-zero GUID string; it is sent for both fields
                // because this overload has no appointment or macro parameter.
                request.ClientRequest.InputArguments.ConsentAnnualProcessPayment.AppointmentUid = Guid.Empty.ToString();
                request.ClientRequest.InputArguments.ConsentAnnualProcessPayment.DepositMacroUid = Guid.Empty.ToString();
                request.ClientRequest.InputArguments.ConsentAnnualProcessPayment.CardTypeName = cardType;

                ResultsType results = ProcessCreditCardRequest(request);
                // The deposit id is read from the `ApplyPaymentToDralano` result section, not from
                // the `ConsentAnnualProcessPayment` section.
                string depositId = results.ApplyPaymentToDralano.DepositUid;
                // A null or empty id becomes `Guid.Empty`; any other text is parsed by the `Guid`
                // constructor, which throws `FormatException` if the text is not a GUID.
                return string.IsNullOrEmpty(depositId) ? Guid.Empty : new Guid(depositId);
            }
        }

        /// <summary>
        /// Minimal consent-payment overload: it sends only party, consent, amount and submitting
        /// application. Merchant, batch, card type and the other optional fields are not set.
        /// </summary>
        public ConsentAnnualProcessPaymentResponseType ConsentAnnualProcessPayment(Guid accountResponsiblePartyId, int consentId, decimal paymentAmount, int applicationSubmittingPayment)
        {
            using (var request = new AppServerCreditCardRequest("ConsentAnnualProcessPayment"))
            {
                request.ClientRequest.InputArguments.ConsentAnnualProcessPayment.AccountResponsiblePartyUid
                    = accountResponsiblePartyId.ToString();
                request.ClientRequest.InputArguments.ConsentAnnualProcessPayment.ConsentId = consentId;
                request.ClientRequest.InputArguments.ConsentAnnualProcessPayment.PaymentAmount = paymentAmount;
                request.ClientRequest.InputArguments.ConsentAnnualProcessPayment.ApplicationSubmittingPayment = applicationSubmittingPayment;

                ResultsType results = ProcessCreditCardRequest(request);
                return results.ConsentAnnualProcessPayment;
            }
        }

        /// <summary>
        /// Fullest consent-payment overload. It always sends a financial center id because the
        /// parameter is not nullable, and it passes the payment type id as a string, unchanged.
        /// </summary>
        public ConsentAnnualProcessPaymentResponseType ConsentAnnualProcessPayment(Guid accountResponsiblePartyId, Guid appointmentId, Guid depositMacroId, Guid arBatchId, Guid financialCenterId, int consentId, decimal paymentAmount, string cardNameDralano, string paymentTypeId, string creditCardNote, int applicationSubmittingPayment)
        {
            using (var request = new AppServerCreditCardRequest("ConsentAnnualProcessPayment"))
            {
                request.ClientRequest.InputArguments.ConsentAnnualProcessPayment.AccountResponsiblePartyUid = accountResponsiblePartyId.ToString();
                request.ClientRequest.InputArguments.ConsentAnnualProcessPayment.AppointmentUid = appointmentId.ToString();
                request.ClientRequest.InputArguments.ConsentAnnualProcessPayment.DepositMacroUid = depositMacroId.ToString();
                request.ClientRequest.InputArguments.ConsentAnnualProcessPayment.ARBatchUid = arBatchId.ToString();
                request.ClientRequest.InputArguments.ConsentAnnualProcessPayment.FinancialCenterUid = financialCenterId.ToString();
                request.ClientRequest.InputArguments.ConsentAnnualProcessPayment.ConsentId = consentId;
                request.ClientRequest.InputArguments.ConsentAnnualProcessPayment.PaymentAmount = paymentAmount;
                request.ClientRequest.InputArguments.ConsentAnnualProcessPayment.CardTypeName = cardNameDralano;
                request.ClientRequest.InputArguments.ConsentAnnualProcessPayment.PaymentTypeUid = paymentTypeId;
                request.ClientRequest.InputArguments.ConsentAnnualProcessPayment.Notes = creditCardNote;
                request.ClientRequest.InputArguments.ConsentAnnualProcessPayment.ApplicationSubmittingPayment = applicationSubmittingPayment;

                ResultsType results = ProcessCreditCardRequest(request);
                return results.ConsentAnnualProcessPayment;
            }
        }

        /// <summary>
        /// Builds a settlement batch from a chosen set of transaction ids. A null list throws when
        /// `Count` is read; an empty list sends an empty array with `NumRecords` 0.
        /// </summary>
        public CreateSettlementBatchSelectiveResponseType CreateSettlementBatchSelective(List<int> transactions)
        {
            using (var request = new AppServerCreditCardRequest("CreateSettlementBatchSelective"))
            {
                // Each id is wrapped in its own request element, in list order. For example, [101,
                // 205] becomes two elements with ID 101 and ID 205.
                var txIDs = new TransactionIDsRequestType[transactions.Count];

                for (int i = 0; i < transactions.Count; i++)
                {
                    txIDs[i] = new TransactionIDsRequestType { ID = transactions[i] };
                }

                request.ClientRequest.InputArguments.CreateSettlementBatchSelective.TransactionIDs = txIDs;
                // The record count is taken from the same list, so it always equals the length of
                // `TransactionIDs`; for the two-id example it is 2.
                request.ClientRequest.InputArguments.CreateSettlementBatchSelective.NumRecords = transactions.Count;
                
                ResultsType results = ProcessCreditCardRequest(request);
                return results.CreateSettlementBatchSelective;
            }
        }

        /// <summary>
        /// General consent search. The command sent is named `GetConsentGeneralQuery`, and the
        /// response is the `ConsentGeneral` array of that section.
        /// </summary>
        public ConsentGeneralResponseType[] GetConsentGeneral(DateTime startDate, DateTime endDate, DateTime createdOn,
            string accountHolderLastName, string accountHolderFirstName, string consentType, int consentId,
            string rpgId, bool displayCancelled, bool displayExpired)
        {
            using (var request = new AppServerCreditCardRequest("GetConsentGeneralQuery"))
            {
                request.ClientRequest.InputArguments.GetConsentGeneralQuery.StartDate = startDate;
                request.ClientRequest.InputArguments.GetConsentGeneralQuery.EndDate = endDate;
                request.ClientRequest.InputArguments.GetConsentGeneralQuery.CreatedOn = createdOn;
                request.ClientRequest.InputArguments.GetConsentGeneralQuery.AccountHolderLastName = accountHolderLastName;
                request.ClientRequest.InputArguments.GetConsentGeneralQuery.AccountHolderFirstName = accountHolderFirstName;
                request.ClientRequest.InputArguments.GetConsentGeneralQuery.ConsentType = consentType;
                request.ClientRequest.InputArguments.GetConsentGeneralQuery.ConsentID = consentId;
                request.ClientRequest.InputArguments.GetConsentGeneralQuery.RPGUID = rpgId;
                request.ClientRequest.InputArguments.GetConsentGeneralQuery.DisplayCancelled = displayCancelled;
                request.ClientRequest.InputArguments.GetConsentGeneralQuery.DisplayExpired = displayExpired;

                ResultsType results = ProcessCreditCardRequest(request);
                return results.GetConsentGeneralQuery.ConsentGeneral;
            }
        }

        /// <summary>
        /// Returns all details of one annual consent by id.
        /// </summary>
        public GetConsentAnnualFullDetailResponseType GetConsentAnnualFullDetail(int consentId)
        {
            using (var request = new AppServerCreditCardRequest("GetConsentAnnualFullDetail"))
            {
                request.ClientRequest.InputArguments.GetConsentAnnualFullDetail.ConsentID = consentId;

                ResultsType results = ProcessCreditCardRequest(request);
                return results.GetConsentAnnualFullDetail;
            }
        }


        /// <summary>
        /// Cancels one annual consent by id and returns the service's cancellation response.
        /// </summary>
        public CancelConsentAnnualResponseType CancelConsentAnnual(int consentId)
        {
            using (var request = new AppServerCreditCardRequest("CancelConsentAnnual"))
            {
                request.ClientRequest.InputArguments.CancelConsentAnnual.ConsentID = consentId;

                ResultsType results = ProcessCreditCardRequest(request);
                return results.CancelConsentAnnual;
            }
        }


        /// <summary>
        /// Returns all details of one recurring consent by id.
        /// </summary>
        public GetConsentRecurringFullDetailResponseType GetConsentRecurringFullDetail(int consentId)
        {
            using (var request = new AppServerCreditCardRequest("GetConsentRecurringFullDetail"))
            {
                request.ClientRequest.InputArguments.GetConsentRecurringFullDetail.ConsentID = consentId;

                ResultsType results = ProcessCreditCardRequest(request);
                return results.GetConsentRecurringFullDetail;
            }
        }


        /// <summary>
        /// Cancels one recurring consent by id.
        /// </summary>
        public CancelConsentRecurringResponseType CancelConsentRecurring(int consentId)
        {
            using (var request = new AppServerCreditCardRequest("CancelConsentRecurring"))
            {
                request.ClientRequest.InputArguments.CancelConsentRecurring.ConsentID = consentId;

                ResultsType results = ProcessCreditCardRequest(request);
                return results.CancelConsentRecurring;
            }
        }

        /// <summary>
        /// Changes the amount and due date of one schedule line, then returns the first line of the
        /// returned array.
        /// </summary>
        public RecurringSchedLineResponseType ModifyRecurringSchedule(int scheduleId, decimal paymentAmount,
            DateTime dueDate)
        {
            using (var request = new AppServerCreditCardRequest("ModifyRecurringSchedule"))
            {
                request.ClientRequest.InputArguments.ModifyRecurringSchedule.SchedID = scheduleId;
                request.ClientRequest.InputArguments.ModifyRecurringSchedule.PaymentAmount = paymentAmount;
                request.ClientRequest.InputArguments.ModifyRecurringSchedule.DueDate = dueDate;

                ResultsType results = ProcessCreditCardRequest(request);
                // Only index 0 is read, so the server is expected to return at least one line for
                // the modified schedule.
                return results.ModifyRecurringSchedule.RecurringSchedLine[0];
            }
        }

        /// <summary>
        /// Cancels a single recurring schedule by id.
        /// </summary>
        public CancelRecurringScheduleResponseType CancelRecurringSchedule(int schedId)
        {
            using (var request = new AppServerCreditCardRequest("CancelRecurringSchedule"))
            {
                request.ClientRequest.InputArguments.CancelRecurringSchedule.SchedID = schedId;

                ResultsType results = ProcessCreditCardRequest(request);
                return results.CancelRecurringSchedule;
            }
        }

        /// <summary>
        /// Updates card expiry, contact details and limits of an annual consent.
        /// `serviceDescription` is sent in the `Notes` field.
        /// </summary>
        public ModifyConsentAnnualResponseType ModifyConsentAnnual(int consentId, int expMonth, int expYear, string email,
            string zipCode, string serviceDescription, int numDays, decimal limitLifeTime)
        {
            using (var request = new AppServerCreditCardRequest("ModifyConsentAnnual"))
            {
                request.ClientRequest.InputArguments.ModifyConsentAnnual.ConsentId = consentId;
                request.ClientRequest.InputArguments.ModifyConsentAnnual.ExpMonth = expMonth;
                request.ClientRequest.InputArguments.ModifyConsentAnnual.ExpYear = expYear;
                request.ClientRequest.InputArguments.ModifyConsentAnnual.Email = email;
                request.ClientRequest.InputArguments.ModifyConsentAnnual.ZipCode = zipCode;
                request.ClientRequest.InputArguments.ModifyConsentAnnual.Notes = serviceDescription;
                request.ClientRequest.InputArguments.ModifyConsentAnnual.NumDays = numDays;
                request.ClientRequest.InputArguments.ModifyConsentAnnual.LimitLifeTime = limitLifeTime;

                ResultsType results = ProcessCreditCardRequest(request);
                return results.ModifyConsentAnnual;
            }
        }

        /// <summary>
        /// Recurring counterpart of `ModifyConsentAnnual`, without the day-count and lifetime-limit
        /// fields. `serviceDescription` again fills `Notes`.
        /// </summary>
        public ModifyConsentRecurringResponseType ModifyConsentRecurring(int consentId, int expMonth, int expYear,
            string email, string zipCode, string serviceDescription)
        {
            using (var request = new AppServerCreditCardRequest("ModifyConsentRecurring"))
            {
                request.ClientRequest.InputArguments.ModifyConsentRecurring.ConsentId = consentId;
                request.ClientRequest.InputArguments.ModifyConsentRecurring.ExpMonth = expMonth;
                request.ClientRequest.InputArguments.ModifyConsentRecurring.ExpYear = expYear;
                request.ClientRequest.InputArguments.ModifyConsentRecurring.Email = email;
                request.ClientRequest.InputArguments.ModifyConsentRecurring.ZipCode = zipCode;
                request.ClientRequest.InputArguments.ModifyConsentRecurring.Notes = serviceDescription;

                ResultsType results = ProcessCreditCardRequest(request);
                return results.ModifyConsentRecurring;
            }
        }

        /// <summary>
        /// Queries the current status of one transaction by its numeric id.
        /// </summary>
        public GetTransactionStatusResponseType GetTransactionStatus(int transactionId)
        {
            using (var request = new AppServerCreditCardRequest("GetTransactionStatus"))
            {
                request.ClientRequest.InputArguments.GetTransactionStatus.TxID = transactionId;

                ResultsType results = ProcessCreditCardRequest(request);
                return results.GetTransactionStatus;
            }
        }

        /// <summary>
        /// Voids the card transaction linked to a deposit, identified by the deposit id.
        /// </summary>
        public TransactionVoidResponseType TransactionVoid(Guid depositId)
        {
            using (var request = new AppServerCreditCardRequest("TransactionVoid"))
            {
                request.ClientRequest.InputArguments.TransactionVoid.DepositUid = depositId.ToString();

                ResultsType results = ProcessCreditCardRequest(request);
                return results.TransactionVoid;
            }
        }

        /// <summary>
        /// This and the three methods below pass false to skip the availability gate, so they still
        /// reach the server while processing is disabled or an authentication error is recorded. A
        /// failure here still updates the authentication flag; a non-authentication error clears
        /// it.
        /// </summary>
        public CreditCardErrorLogResponseType[] GetCreditCardErrorLog(Guid errorLogId)
        {
            using (var request = new AppServerCreditCardRequest("GetCreditCardErrorLog"))
            {
                request.ClientRequest.InputArguments.GetCreditCardErrorLog.ErrorLogUid = errorLogId.ToString();

                ResultsType results = ProcessCreditCardRequest(request, false);
                return results.GetCreditCardErrorLog.CreditCardErrorLog;
            }
        }

        /// <summary>
        /// Looks up a logged service call by id, without the availability check.
        /// </summary>
        public CreditCardServiceCallResponseType[] GetCreditCardServiceCall(Guid creditCardServiceCallId)
        {
            using (var request = new AppServerCreditCardRequest("GetCreditCardServiceCall"))
            {
                request.ClientRequest.InputArguments.GetCreditCardServiceCall.CreditCardServiceCallUid = creditCardServiceCallId.ToString();

                ResultsType results = ProcessCreditCardRequest(request, false);
                return results.GetCreditCardServiceCall.CreditCardServiceCall;
            }
        }

        /// <summary>
        /// Requests a new session key for a person, without the availability check.
        /// </summary>
        public GetNewSessionKeyResponseType GetNewSessionKey(Guid personId)
        {
            using (var request = new AppServerCreditCardRequest("GetNewSessionKey"))
            {
                request.ClientRequest.InputArguments.GetNewSessionKey.PersonUid = personId.ToString();

                ResultsType results = ProcessCreditCardRequest(request, false);
                return results.GetNewSessionKey;
            }
        }

        /// <summary>
        /// History query without the availability check. Unlike the instance's own stamped ids,
        /// `userPrmPersonId` and `remoteSessionId` here are filter values chosen by the caller.
        /// </summary>
        public ServiceCallsAndErrorHistoryResponseType[] GetServiceCallsAndErrorHistory(DateTime submitDateStart, DateTime submitDateEnd, 
            bool includeOnlyErrors, bool includeErrors, Guid userPrmPersonId, string remoteSessionId, Guid creditCardServiceCallId)
        {
            using (var request = new AppServerCreditCardRequest("GetServiceCallsAndErrorHistory"))
            {
                request.ClientRequest.InputArguments.GetServiceCallsAndErrorHistory.SubmitDateStart = submitDateStart;
                request.ClientRequest.InputArguments.GetServiceCallsAndErrorHistory.SubmitDateEnd = submitDateEnd;
                request.ClientRequest.InputArguments.GetServiceCallsAndErrorHistory.RemoteSessionId = remoteSessionId;
                request.ClientRequest.InputArguments.GetServiceCallsAndErrorHistory.IncludeErrors = includeErrors;
                request.ClientRequest.InputArguments.GetServiceCallsAndErrorHistory.IncludeOnlyErrors = includeOnlyErrors;
                request.ClientRequest.InputArguments.GetServiceCallsAndErrorHistory.CreditCardServiceCallUid = creditCardServiceCallId.ToString();
                request.ClientRequest.InputArguments.GetServiceCallsAndErrorHistory.UserPrmPersonUid = userPrmPersonId.ToString();

                ResultsType results = ProcessCreditCardRequest(request, false);
                return results.GetServiceCallsAndErrorHistory.ServiceCallsAndErrorHistory;
            }
        }

        #endregion

        /// <summary>
        /// Shared send path for almost every command. It applies the optional availability gate,
        /// stamps identity, sends the message through the processor with the shared context, and
        /// returns the results section on success or throws on failure. A successful call leaves
        /// both flags unchanged.
        /// </summary>
        private ResultsType ProcessCreditCardRequest(AppServerCreditCardRequest request, bool checkIsCreditCardServiceAvailable = true)
        {
            // With the default true, a disabled service or a recorded authentication error throws
            // before any message is sent.
            if (checkIsCreditCardServiceAvailable
                && !IsCreditCardServiceAvailable)
            {
                throw NewCreditCardAuthenticationException();
            }

            // These two ids overwrite anything the caller set on the client request, so every
            // message carries this instance's user and session.
            request.ClientRequest.UserPRMUid = _userPrmUid.ToString();
            request.ClientRequest.RemoteSessionId = _remoteSessionId.ToString();

            // The request object holds both messages; assigning `ResponseMessage` is what makes
            // `IsSuccess` and `ServerResponse` available to read below.
            request.ResponseMessage = _processClientRequest.ProcessRequest(_idbContext, request.RequestMessage);

            if (request.IsSuccess)
            {
                // Returns the results object as received, which may still contain null sections;
                // callers that dereference a section assume it is present.
                return request.ServerResponse.Results;
            }

            // Any unsuccessful response becomes an exception, and building it also updates
            // `_isAuthenticationError`.
            throw NewCreditCardException(request.ServerResponse);
        }

        #region ## Create CreditCardException methods ##

        /// <summary>
        /// Has a side effect as well as building the exception: it replaces
        /// `_isAuthenticationError` with the response's flag. A true value makes every later
        /// checked call fail with the generic not-available message until a non-authentication
        /// error resets it.
        /// </summary>
        CreditCardException NewCreditCardException(ServerResponseType serverResponseType)
        {
            _isAuthenticationError = serverResponseType.Error.IsAuthenticationError;

            if (_isAuthenticationError)
            {
                // The subtype is returned so that callers can catch authentication failures
                // separately; the server's message is kept in both cases.
                return new CreditCardAuthenticationException(serverResponseType.Error.ErrorMessage);
            }

            return new CreditCardException(serverResponseType.Error.ErrorMessage);
        }

        /// <summary>
        /// Used when the local gate blocks a call, so no server message exists and a fixed text is
        /// used.
        /// </summary>
        CreditCardAuthenticationException NewCreditCardAuthenticationException()
        {
            return new CreditCardAuthenticationException("Credit card service is currently not available.");
        }

        #endregion

        /// <summary>
        /// Loads the two availability flags from product parameters. Every path assigns both
        /// fields, so after construction they reflect only the database and not their initial
        /// values.
        /// </summary>
        void RetrieveIsServiceAvailableFlags()
        {
            using (var oContext = _idbContext.GetObjectContext("CreditCardRepository"))
            {
                var queryBuilder = new DynamicQualifier();
                // Only two parameters are fetched: the processing-enabled flag and the
                // authentication-error flag. The sort by name does not affect the result, because
                // each flag is then found by its id.
                queryBuilder.AppendInCondition("ProductParameterUid",
                    new object[] { SystemGuid.CreditCardProcessingEnabled, SystemGuid.CreditCardProcessingIsAuthenticationError });

                FetchSpecification fsProductParameters =
                    new FetchSpecification(ObjectContext.EntityMapFactory.GetMap(typeof(ListProductParameter), true))
                    {
                        Qualifier = queryBuilder.Qualifer,
                        SortOrderings = new PropertyComparer[]
                        {
                            new PropertyComparer("ParameterName")
                        },
                    };

                List<ListProductParameter> productParameterList =
                    oContext.GetObjects(fsProductParameters)
                        .Cast<ListProductParameter>()
                        .ToList();

                // With no matching rows, processing counts as disabled and no authentication error
                // is recorded, so the service reports unavailable.
                if (productParameterList == null
                    || !productParameterList.Any())
                {
                    _isServiceEnabled = false;
                    _isAuthenticationError = false;
                    return;
                }

                ListProductParameter productParam;

                #region ## IsCreditCardServiceEnabled ##

                productParam =
                    productParameterList.FirstOrDefault(
                        x => x.ProductParameterUid == SystemGuid.CreditCardProcessingEnabled);

                // A missing row or a database null counts as disabled. For example, a row whose
                // `BoolValue` is null makes the service unavailable even when the other flag is
                // false.
                if ((productParam == null)
                    || productParam.IsDBNullValue("BoolValue"))
                {
                    _isServiceEnabled = false;
                }
                else
                {
                    _isServiceEnabled = productParam.BoolValue;
                }

                #endregion

                #region ## IsAuthenticationError ##

                productParam =
                    productParameterList.FirstOrDefault(
                        x => x.ProductParameterUid == SystemGuid.CreditCardProcessingIsAuthenticationError);

                // A missing row or a database null counts as no authentication error. For example,
                // enabled = true with no error row gives an available service.
                if ((productParam == null)
                     || productParam.IsDBNullValue("BoolValue"))
                {
                    _isAuthenticationError = false;
                }
                else
                {
                    _isAuthenticationError = productParam.BoolValue;
                }

                #endregion
            }
        }
    }
}
