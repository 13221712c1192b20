/*
 * Gives the card back-office handlers a shared request and response frame, access to the card
 * processor, and the bookkeeping around payments. The constructor turns the XML request into
 * InputArguments and places a new OutputArguments object in the results, so a handler only fills
 * it and returns ResponseMessage. Each processor call authenticates on its own, maps the caller's
 * arguments onto the operation's parameters by position, and writes a CreditCardServiceCall row.
 * Errors are held in one ServerErrorType that later errors overwrite and LogErrorToDb can persist.
 * ApplyPaymentToDralano leaves the posted deposit uid in _depositUid, which the transaction
 * history methods then record, so posting must come first.
 */
using System;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Xml.Serialization;
using FrameworkBO.CardProc;
using FrameworkBO.Util.Financials.DepositProcessing;
using cyviRix.Framework.Interfaces;
using cyviRix.Prm.BusinessObject;
using Neo.Core;

namespace FrameworkBO.Util.CreditCard
{
    /// <summary>
    /// Base of the card back-office handlers. The constructor reads the client request, takes the
    /// handler's input arguments from it and prepares the matching output arguments; the handler
    /// fills them and returns ResponseMessage. Card processor calls go through CallServiceEndPoint,
    /// which opens a session with the processor at the "EasyPay AuthenticateApiCredentialsUri"
    /// setting and invokes the named operation of the card process service.
    /// </summary>
    public class CreditCardBase : CreditCardWorkFlowLog
    {
        /// <summary>
        /// The card process service operations a handler may call; each name is "cardClient_"
        /// followed by the operation name.
        /// </summary>
        public enum CreditCardServiceCall
        {
            /// <summary>
            /// CallServiceEndPoint strips the prefix and looks up the rest on ICardProcess by name.
            /// Each entry must therefore spell an existing operation exactly:
            /// cardClient_Transaction_Void calls Transaction_Void.
            /// </summary>
            cardClient_Batch_Log_Query, cardClient_ConsentAnnual_Cancel, cardClient_ConsentAnnual_FullDetail, cardClient_ConsentAnnual_Modify,
            cardClient_ConsentAnnual_ProcPayment_Alt, cardClient_ConsentAnnual_Query, cardClient_ConsentAnnual_Query_Apr, cardClient_ConsentAnnual_Stats,
            cardClient_ConsentGeneral_Query, cardClient_ConsentRecurring_Cancel, cardClient_ConsentRecurring_FullDetail, cardClient_ConsentRecurring_Modify,
            cardClient_ConsentRecurring_Query, cardClient_ConsentsExpiringCards, cardClient_ReceiptGenerate, cardClient_ReceiptGenerate_DS,
            cardClient_RecurringSchedule_Cancel, cardClient_RecurringSchedule_Modify, cardClient_RecurringSchedule_Query,
            cardClient_Settlement_ExecuteBatch_Selective, cardClient_Transaction_ApplyCredit, cardClient_Transaction_FullDetail,
            cardClient_Transaction_Query, cardClient_Transaction_Void
        }

        private readonly IDBContext _idbContext;
        private readonly string _className;
        private readonly string _methodName;
        private readonly ClientRequestType _clientRequest;
        /// <summary>
        /// Created with an empty ResultsType, so the constructor can attach the output arguments
        /// and handlers can set results without null checks. Error stays null until an error is
        /// recorded.
        /// </summary>
        private readonly ServerResponseType _serverResponse = new ServerResponseType { Results = new ResultsType() };
        /// <summary>
        /// The context and the settings object are both created on first use and then reused.
        /// Settings changed through Parameters are therefore saved by DBObjectContext.SaveChanges.
        /// </summary>
        private ObjectContext _objectContext;
        private CreditCardListProductParameter _parameters;
        /// <summary>
        /// The last processor operation or step attempted. Error records and log rows name it, so
        /// it is set before each call that may fail.
        /// </summary>
        private string _lastEndPointName;
        /// <summary>
        /// The text of the last call's arguments, without the session key, and the uid of its
        /// CreditCardServiceCall row. Both are copied into the error log row.
        /// </summary>
        private string _lastInArgs;
        private Guid _lastServiceCallUid;

        public CreditCardBase() : base("Credit Card") { }

        public CreditCardBase(string className, string methodName, string requestMessage, IDBContext idbContext) : this()
        {
            _className = className;
            _methodName = methodName;
            _idbContext = idbContext;
            // A blank request yields an empty request object, so _clientRequest itself is never
            // null, although its InputArguments may be.
            _clientRequest = Deserialize<ClientRequestType>(requestMessage) ?? new ClientRequestType();
            Guid userUid;
            // A missing or unparseable UserPRMUid leaves Guid.Empty, which then goes into every
            // log row as the user.
            Guid.TryParse(_clientRequest.UserPRMUid, out userUid);
            UserPrmUid = userUid;
            _userPrmUid = userUid;

            // The arguments of an action sit in the property named after it; receipts asked for
            // with "_DS" use the same request and response types as the plain ones.
            var inProperty = typeof(InputArgumentsType).GetProperty(methodName ?? string.Empty);
            if (inProperty != null)
            {
                // When the request has no InputArguments, or leaves this property unset, a new
                // instance of the property's type is used. A handler can then read InputArguments
                // without null checks.
                InputArguments = (_clientRequest.InputArguments == null ? null : inProperty.GetValue(_clientRequest.InputArguments)) ?? Activator.CreateInstance(inProperty.PropertyType);
            }
            var outProperty = typeof(ResultsType).GetProperty(methodName ?? string.Empty);
            if (outProperty != null)
            {
                // The new output object goes into the response's results at once, so whatever the
                // handler writes into it is serialized by ResponseMessage.
                OutputArguments = Activator.CreateInstance(outProperty.PropertyType);
                outProperty.SetValue(_serverResponse.Results, OutputArguments);
            }
        }

        /// <summary>
        /// The user uid as copied into the log rows. Only the argument-taking constructor sets it,
        /// so with the parameterless one it stays Guid.Empty.
        /// </summary>
        private Guid _userPrmUid;

        protected object InputArguments { get; set; }

        protected object OutputArguments { get; set; }

        /// <summary>The client request as sent, for actions whose arguments sit under another name than the action's.</summary>
        protected ClientRequestType ClientRequest { get { return _clientRequest; } }

        /// <summary>The results of the response the handler fills.</summary>
        protected ResultsType Results { get { return _serverResponse.Results; } }

        /// <summary>The serialized server response: the results, or the error recorded.</summary>
        public string ResponseMessage { get { return Serialize(_serverResponse); } }

        protected IDBContext DBContext { get { return _idbContext; } }

        protected ObjectContext DBObjectContext
        {
            // The context is named "CreditCard." followed by the handler's class name. It is
            // created on first use and reused, so the handler's reads and writes all go through
            // this one context.
            get { return _objectContext ?? (_objectContext = _idbContext.GetObjectContext("CreditCard." + _className)); }
        }

        private CreditCardListProductParameter Parameters
        {
            // The settings are read through the handler's context. Values written to them, the
            // session key and its expiry, are saved only when DBObjectContext.SaveChanges runs.
            get { return _parameters ?? (_parameters = new CreditCardListProductParameter(DBObjectContext)); }
        }

        /// <summary>The merchant the settings name for the payment widget and the processor.</summary>
        protected int CreditCardMerchantId
        {
            // A missing or non-numeric WebWidgetMerchId setting gives 0 instead of failing: "1234"
            // gives 1234 and "" gives 0.
            get { int id; return int.TryParse(Parameters.WebWidgetMerchId, out id) ? id : 0; }
        }

        protected string WebWidgetSessionKey { get { return Parameters.WebWidgetSessionKey; } }

        protected string WebWidgetSessionKeyExpires { get { return Parameters.WebWidgetSessionKeyExpires; } }

        protected string WebWidgetBaseUri { get { return Parameters.WebWidgetBaseUri; } }

        protected string WebWidgetEncryptionKey { get { return Parameters.WebWidgetEncryptionKey; } }

        protected string WebWidgetEindex { get { return Parameters.WebWidgetEindex; } }

        /// <summary>
        /// True once any error has been recorded. Nothing here sets Error back to null, so it stays
        /// true for the rest of the handler.
        /// </summary>
        public bool IsCreditCardError() { return _serverResponse.Error != null; }

        /// <summary>A processor answer counts as successful when it came back with FunctionOk set; otherwise its error is recorded.</summary>
        public bool IsCreditCardServiceCallSuccessful(object response)
        {
            // A null answer is recorded as an error only when none is held yet. This keeps the 401
            // error that a failed authentication in CallServiceEndPoint records before it returns
            // null.
            if (response == null)
            {
                if (!IsCreditCardError())
                    UpdateErrorObject(_lastEndPointName, "The card processor returned no answer.", -1, string.Empty);
                return false;
            }
            var type = response.GetType();
            // The answer is read by reflection, so any processor answer type with FunctionOk,
            // ErrMsg, ErrCode and RespMsg properties works. An answer type without FunctionOk
            // counts as failed.
            bool ok = (bool)(type.GetProperty("FunctionOk")?.GetValue(response) ?? false);
            if (!ok)
            {
                // RespMsg becomes the message shown to the user when it is present, and ErrMsg
                // otherwise. ErrMsg is also kept as the raw message for the log.
                UpdateErrorObject(_lastEndPointName, (string)type.GetProperty("ErrMsg")?.GetValue(response), (int)(type.GetProperty("ErrCode")?.GetValue(response) ?? 0), (string)type.GetProperty("RespMsg")?.GetValue(response));
            }
            return ok;
        }

        public void UpdateErrorObject(string errorMessage, int errorCode, string displayErrorMessage)
        {
            // Reuses the endpoint name of the last call, so the error is attributed to it.
            UpdateErrorObject(_lastEndPointName, errorMessage, errorCode, displayErrorMessage);
        }

        public void UpdateErrorObject(string endPointName, string errorMessage, int errorCode, string displayErrorMessage)
        {
            // The endpoint passed in becomes the last endpoint, so a later UpdateErrorObject
            // without a name, and LogErrorToDb, name it too.
            _lastEndPointName = endPointName;
            // Replaces any error held before, so only the last error reaches the response and the
            // log. A non-empty display message wins: ErrMsg "E17" with display message "Card
            // declined" shows "Card declined". Code 401 also flags an authentication error.
            _serverResponse.Error = new ServerErrorType
            {
                ErrorMessage = string.IsNullOrEmpty(displayErrorMessage) ? errorMessage : displayErrorMessage,
                ErrorCode = errorCode,
                IsAuthenticationError = errorCode == 401
            };
            // The raw message is kept apart from the one shown, for the ErrorMessage column of the
            // log row.
            _errorMessage = errorMessage;
        }

        private string _errorMessage;
        private Exception _exception;

        public void LogError(Exception ex)
        {
            // The exception is kept so LogErrorToDb can store its message and stack trace. The
            // error itself gets code -1 and shows the exception message.
            _exception = ex;
            UpdateErrorObject(_lastEndPointName, ex.Message, -1, ex.Message);
        }

        /// <summary>Writes the recorded error to the CreditCardErrorLog table, with the workflow log.</summary>
        public void LogErrorToDb()
        {
            // Does nothing when no error is held.
            if (_serverResponse.Error == null)
                return;
            // Unlike LogServiceCall, this writes through the handler's shared context. The
            // workflow log is added to the same context before the single SaveChanges.
            var oc = DBObjectContext;
            var row = new CreditCardErrorLogFactory(oc).CreateObject();
            row.ErrorLogUid = Guid.NewGuid();
            row.ErrorCode = _serverResponse.Error.ErrorCode.ToString();
            row.ErrorMessage = _errorMessage;
            row.DisplayErrorMessage = _serverResponse.Error.ErrorMessage;
            row.ExceptionMessage = _exception?.Message;
            row.StackTrace = _exception?.StackTrace;
            row.ModuleName = _className;
            row.ServiceMethodCall = _methodName;
            row.ModuleInArgs = _lastInArgs;
            row.LastServiceEndPointName = _lastEndPointName;
            row.LastServiceCallUid = _lastServiceCallUid;
            row.RemoteSessionId = _clientRequest?.RemoteSessionId;
            row.UserPRMUid = _userPrmUid;
            // SubmitDate holds only the day, while SubmitDateTime holds the full local time.
            row.SubmitDate = DateTime.Today;
            row.SubmitDateTime = DateTime.Now;
            row.LastModifiedDate = DateTime.Now;
            row.LastModifiedByUid = _userPrmUid;
            WriteWorkFlowLogToDatabase(oc);
            oc.SaveChanges();
        }

        /// <summary>
        /// Opens a session with the card processor and calls the operation, passing the session
        /// key and then as many of the arguments as the operation takes.
        /// </summary>
        public object CallServiceEndPoint(CreditCardServiceCall serviceCall, params object[] args)
        {
            // The operation name is the enum name without its prefix: cardClient_Transaction_Query
            // gives Transaction_Query. Logs and errors use that same name.
            string operation = serviceCall.ToString().Substring("cardClient_".Length);
            _lastEndPointName = operation;
            var method = typeof(ICardProcess).GetMethod(operation);
            var parameters = method.GetParameters();
            // A new client is opened and authenticated for every call and disposed after it, so no
            // session key is carried between calls.
            using (var client = NewCardProcessClient())
            {
                var auth = client.Authenticate(Parameters.AuthenticateAccountCode, Parameters.AuthenticateToken);
                if (auth == null || !auth.FunctionOk)
                {
                    // The failure is recorded with code 401, so the response flags an
                    // authentication error. IsCreditCardServiceCallSuccessful then sees the null
                    // return and keeps this error.
                    UpdateErrorObject(operation, auth?.ErrMsg ?? "Authentication failed.", 401, auth?.RespMsg);
                    return null;
                }
                // The first parameter of every operation takes the session key, and args fill the
                // rest by position. Missing args become null and extra ones are ignored.
                object[] values = new object[parameters.Length];
                values[0] = auth.SessKey;
                for (int i = 1; i < parameters.Length; i++)
                {
                    object arg = (args != null && i - 1 < args.Length) ? args[i - 1] : null;
                    Type type = parameters[i].ParameterType;
                    // An argument of another type is converted, so the string "42" for an int
                    // parameter becomes 42. Null values and values that already match pass
                    // unchanged.
                    values[i] = (arg == null || type.IsInstanceOfType(arg)) ? arg : Convert.ChangeType(arg, type);
                }
                // The recorded text leaves out the session key and joins arrays with spaces. For
                // example, the values (key, 5, new[] {1, 2}) give "5, 1 2".
                _lastInArgs = string.Join(", ", values.Skip(1).Select(x => x is Array ? string.Join(" ", ((Array)x).Cast<object>()) : Convert.ToString(x)));
                // Taken before the call, so the logged row spans the processor's response time.
                DateTime submitted = DateTime.Now;
                object response = method.Invoke(client, values);
                LogServiceCall(operation, response, submitted);
                return response;
            }
        }

        /// <summary>
        /// Writes the processor call to the CreditCardServiceCall table (in a context of its own, so the handler's
        /// changes are not saved with it); an error logged after it names it as its LastServiceCallUid.
        /// </summary>
        private void LogServiceCall(string operation, object response, DateTime submitted)
        {
            var oc = _idbContext.GetObjectContext("CreditCard.ServiceCall");
            var row = new CreditCardServiceCallFactory(oc).CreateObject();
            row.CreditCardServiceCallUid = _lastServiceCallUid = Guid.NewGuid();
            row.DralanoEndPointName = _methodName;
            // The handler's own arguments and the processor's answer are both stored as XML. A
            // null answer leaves ServiceCallOutArgs null.
            row.DralanoInArgs = InputArguments == null ? null : Serialize(InputArguments);
            row.ServiceEndPointName = operation;
            row.ServiceCallInArgs = _lastInArgs;
            row.ServiceCallOutArgs = response == null ? null : Serialize(response);
            row.RemoteSessionId = _clientRequest?.RemoteSessionId;
            row.UserPRMUid = _userPrmUid;
            // SubmitDate and SubmitDateTime come from the moment before the call, and
            // ResponseDateTime from the moment after it.
            row.SubmitDate = submitted.Date;
            row.SubmitDateTime = submitted;
            row.ResponseDateTime = DateTime.Now;
            row.LastModifiedDate = DateTime.Now;
            row.LastModifiedByUid = _userPrmUid;
            oc.SaveChanges();
        }

        private CardProcessClient NewCardProcessClient()
        {
            // The AuthenticateApiCredentialsUri setting must be an absolute URI, because the Uri
            // constructor rejects anything else.
            var address = new Uri(Parameters.AuthenticateApiCredentialsUri);
            // Transport security is used only for an https address, and plain http gets none.
            // MaxReceivedMessageSize is raised to int.MaxValue, so the binding's default message
            // size limit does not refuse large answers.
            var binding = new BasicHttpBinding(address.Scheme == Uri.UriSchemeHttps ? BasicHttpSecurityMode.Transport : BasicHttpSecurityMode.None)
            {
                MaxReceivedMessageSize = int.MaxValue
            };
            return new CardProcessClient(binding, new EndpointAddress(address));
        }

        /// <summary>Asks the processor for a new widget session key and stores it with its expiry in the settings.</summary>
        protected void ResetSessionKey()
        {
            using (var client = NewCardProcessClient())
            {
                // Set first so that an authentication error is recorded against Authenticate.
                _lastEndPointName = "Authenticate";
                var auth = client.Authenticate(Parameters.AuthenticateAccountCode, Parameters.AuthenticateToken);
                if (!IsCreditCardServiceCallSuccessful(auth))
                    return;
                // The key and its expiry are written into the settings and saved through
                // DBObjectContext, the same context the settings were read from.
                Parameters.WebWidgetSessionKey = auth.SessKey;
                Parameters.WebWidgetSessionKeyExpires = auth.SessExpire;
                DBObjectContext.SaveChanges();
            }
        }

        /// <summary>Reads the responsible party's names from the account whose uid the processor holds (its RPGUID).</summary>
        public void GetResponsiblePartyFirstAndLastName(string rpGuid, string customerReferenceId, out string lastName, out string firstName)
        {
            // The names come back as empty strings, never null, whenever no person is found.
            lastName = string.Empty;
            firstName = string.Empty;
            Guid uid;
            // The RPGUID is tried first, and the customer reference id only when the RPGUID is not
            // a Guid. When neither parses, the names stay empty.
            if (!Guid.TryParse(rpGuid, out uid) && !Guid.TryParse(customerReferenceId, out uid))
                return;
            var party = new AccountResponsiblePartyFactory(DBObjectContext).FindObject(uid);
            var person = party?.Person;
            if (person == null)
                return;
            lastName = person.LastName ?? string.Empty;
            firstName = person.FirstName ?? string.Empty;
        }

        /// <summary>The card's display name and the payment type of that card ("Visa", ...), or the credit card payment type.</summary>
        public void GetDralanoPaymentTypeNameAndUid(string cardType, out Guid paymentTypeUid, out string cardName)
        {
            // Card types that are not recognised come back as "Credit Card" and fall to the
            // general credit card payment type.
            cardName = DetermineCardNameByCardType(cardType);
            switch (cardName)
            {
                case "Visa": paymentTypeUid = SystemGuid.PaymentTypeVisa; break;
                case "MasterCard": paymentTypeUid = SystemGuid.PaymentTypeMasterCard; break;
                case "American Express": paymentTypeUid = SystemGuid.PaymentTypeAmericanExpress; break;
                case "Discover": paymentTypeUid = SystemGuid.PaymentTypeDiscover; break;
                case "Diners Club": paymentTypeUid = SystemGuid.PaymentTypeDinersClub; break;
                default: paymentTypeUid = SystemGuid.PaymentTypeCreditCard; break;
            }
        }

        public string DetermineCardNameByCardType(string cardType)
        {
            // Case and surrounding spaces are ignored, so " mc " matches "MC" and gives
            // "MasterCard". Null or unknown codes give "Credit Card".
            switch ((cardType ?? string.Empty).Trim().ToUpperInvariant())
            {
                case "V": case "VISA": return "Visa";
                case "M": case "MC": case "MASTERCARD": return "MasterCard";
                case "A": case "AMEX": case "AMERICAN EXPRESS": return "American Express";
                case "D": case "DISC": case "DISCOVER": return "Discover";
                case "DC": case "DINERS": case "DINERS CLUB": return "Diners Club";
                default: return "Credit Card";
            }
        }

        /// <summary>Posts an approved card payment to the account as a deposit; the deposit uid goes to the output's DepositUid and to the results' ApplyPaymentToDralano (which the consent payment's caller reads).</summary>
        public bool ApplyPaymentToDralano(Guid accountResponsiblePartyUid, Guid financialCenterUid, Guid arBatchUid, decimal paymentAmount, string referenceNumber, Guid appointmentUid, Guid depositMacroUid, string notes, Guid paymentTypeUid, string cardTypeName)
        {
            var parameters = new DepositProcessorParameters
            {
                AccountResponsiblePartyUid = accountResponsiblePartyUid,
                FinancialCenterUid = financialCenterUid,
                SuggestedArBatchUid = arBatchUid,
                Amount = paymentAmount,
                ReferenceNumber = referenceNumber,
                AppointmentUid = appointmentUid,
                DepositMacroUid = depositMacroUid,
                Notes = notes,
                PaymentTypeUid = paymentTypeUid,
                CreditCardDefaultBatchUserUid = Parameters.CreditCardDefaultBatchUserUid
            };
            DepositProcessorResult result = new DepositProcessorServiceTask().ProcessCreditCardTransaction(_idbContext, parameters);
            // A failed deposit records its message under the endpoint name ApplyPaymentToDralano
            // and leaves _depositUid unchanged.
            if (!result.Success)
            {
                UpdateErrorObject("ApplyPaymentToDralano", result.ErrorMessage, -1, result.ErrorMessage);
                return false;
            }
            // Kept for InsertDralanoCreditCardTransactionHistory and the short overload, which
            // read it after this call.
            _depositUid = result.DepositUid;
            // Set by reflection only when the handler's output type has a DepositUid property.
            // Other output types are left untouched.
            OutputArguments?.GetType().GetProperty("DepositUid")?.SetValue(OutputArguments, result.DepositUid.ToString());
            // Created on the first posting and reused, so a second posting in the same handler
            // overwrites the uid.
            Results.ApplyPaymentToDralano = Results.ApplyPaymentToDralano ?? new ApplyPaymentToDralanoResponseType();
            Results.ApplyPaymentToDralano.DepositUid = result.DepositUid.ToString();
            AddWorkFlowLogStep($"Deposit posted : {result.DepositUid}");
            return true;
        }

        /// <summary>
        /// The uid of the last successful deposit posted by this instance, or Guid.Empty until one
        /// is posted.
        /// </summary>
        private Guid _depositUid;

        /// <summary>Posts a payment made outside the card back office (e.g. the patient portal); returns the deposit uid, or Guid.Empty.</summary>
        public Guid ApplyPaymentToDralano(Guid accountResponsiblePartyUid, decimal paymentAmount, string referenceNumber, string notes, Guid paymentTypeUid)
        {
            // Financial center, batch, appointment and deposit macro are all passed as Guid.Empty.
            // On failure the error is recorded and Guid.Empty is returned.
            return ApplyPaymentToDralano(accountResponsiblePartyUid, Guid.Empty, Guid.Empty, paymentAmount, referenceNumber, Guid.Empty, Guid.Empty, notes, paymentTypeUid, null)
                ? _depositUid : Guid.Empty;
        }

        /// <summary>Records the card transaction against the deposit just posted; returns that deposit uid.</summary>
        public Guid InsertDralanoCreditCardTransactionHistory(Guid accountResponsiblePartyUid, int consentId, string consentType, int merchantId, decimal paymentAmount, CreditCardTransactionHistoryBase.SourceOfPayments sourceOfPayment, api_CCSaleResponse saleResponse)
        {
            // Uses the current UTC time, the handler's context and the deposit left by the last
            // ApplyPaymentToDralano, so it must run after a successful posting. Without one, the
            // row gets Guid.Empty as its deposit.
            InsertDralanoCreditCardTransactionHistory(accountResponsiblePartyUid, saleResponse.TxID, DateTime.UtcNow, saleResponse.IsPartialApproval, saleResponse.ResponseAuthorizedAmount,
                paymentAmount, consentType, merchantId, _depositUid, sourceOfPayment, null);
            return _depositUid;
        }

        public void InsertDralanoCreditCardTransactionHistory(Guid accountResponsiblePartyUid, int txId, DateTime txDateTime, bool isPartial, decimal partialAuthAmount, decimal paymentAmount, string consentType, int merchantId, Guid depositUid, CreditCardTransactionHistoryBase.SourceOfPayments sourceOfPayment, ObjectContext objectContext)
        {
            // When no context is given, the row is saved through the handler's shared context.
            var oc = objectContext ?? DBObjectContext;
            var history = new CreditCardTransactionHistoryFactory(oc).CreateObject();
            history.AccountResponsiblePartyUid = accountResponsiblePartyUid;
            history.TxID = txId;
            history.TxDateTime = txDateTime;
            history.IsPartialApproval = isPartial;
            history.ResponseAuthorizedAmount = partialAuthAmount;
            history.PaymentAmount = paymentAmount;
            history.ConsentType = consentType;
            // The merchant id is stored as text, so lookups by merchant compare it with
            // merchantId.ToString().
            history.MerchID = merchantId.ToString();
            history.DepositUid = depositUid;
            history.SourceOfPayment = sourceOfPayment;
            oc.SaveChanges();
        }

        /// <summary>The processor transaction id recorded for a deposit, or 0.</summary>
        public int GetDralanoCreditCardTransactionHistoryTxId(Guid depositUid)
        {
            // Returns the TxID of the first row found for the deposit, or 0 when there is none.
            var history = new CreditCardTransactionHistoryFactory(DBObjectContext).FindFirst("DepositUid = {0}", depositUid);
            return history == null ? 0 : history.TxID;
        }

        public void GetCreditCardTransactionHistoryDepositId(int merchantId, int txId, out Guid depositUid, out string referenceNumber)
        {
            // Matches on the merchant, as text, and the transaction id. When a row is found, the
            // reference number is the transaction id as text, so 98765 gives "98765". Otherwise
            // the method gives Guid.Empty and an empty string.
            var history = new CreditCardTransactionHistoryFactory(DBObjectContext).FindFirst("MerchID = {0} and TxID = {1}", merchantId.ToString(), txId);
            depositUid = history == null ? Guid.Empty : history.DepositUid;
            referenceNumber = history == null ? string.Empty : txId.ToString();
        }

        /// <summary>Fills the deposit fields of each listed transaction from the recorded history.</summary>
        public void UpdateCreditCardTransactionHistoryWithDeposits(TransactionLogResponseType[] transactions, System.Collections.Generic.List<string> transactionIds)
        {
            if (transactions == null)
                return;
            var factory = new CreditCardTransactionHistoryFactory(DBObjectContext);
            // Null entries are skipped.
            foreach (var tx in transactions.Where(x => x != null))
            {
                // Only transactions whose ID appears in transactionIds are filled, matched on TxID
                // alone. The others keep the DEPOSIT_UID they came with.
                if (!transactionIds.Contains(tx.ID.ToString()))
                    continue;
                var history = factory.FindFirst("TxID = {0}", tx.ID);
                if (history != null)
                    tx.DEPOSIT_UID = history.DepositUid.ToString();
            }
        }

        /// <summary>Marks the recorded transaction of a voided deposit: its history row goes.</summary>
        public void VoidDralanoCreditCardTransactionHistory(Guid depositUid)
        {
            // A deposit with no recorded transaction leaves nothing to do. Otherwise the row is
            // deleted and saved at once.
            var history = new CreditCardTransactionHistoryFactory(DBObjectContext).FindFirst("DepositUid = {0}", depositUid);
            if (history == null)
                return;
            history.Delete();
            DBObjectContext.SaveChanges();
        }

        private static T Deserialize<T>(string xml) where T : class
        {
            // A blank string yields null, which the constructor replaces with an empty request.
            if (string.IsNullOrWhiteSpace(xml))
                return null;
            using (var reader = new StringReader(xml))
                return (T)new XmlSerializer(typeof(T)).Deserialize(reader);
        }

        internal static string Serialize(object value)
        {
            using (var writer = new StringWriter())
            {
                // Serializes by the value's runtime type, so an argument object held as object is
                // written with all of its own properties.
                new XmlSerializer(value.GetType()).Serialize(writer, value);
                return writer.ToString();
            }
        }
    }
}
