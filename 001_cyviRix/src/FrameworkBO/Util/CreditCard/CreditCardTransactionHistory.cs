/*
 * Answers credit card history requests by combining calls to a remote card clearing house service
 * with reads and writes of the local card transaction history. The requests cover a transaction's
 * status, a filtered transaction list, voiding or refunding a deposit, receipts, pending payments
 * and duplicate checks. Each public operation casts the base class's InputArguments and
 * OutputArguments to its own request and response types, fills the response and returns
 * ResponseMessage, even after an exception. Service calls go through CallServiceEndPoint, and
 * their replies are used only when IsCreditCardServiceCallSuccessful accepts them. Thrown
 * exceptions go to LogError and LogErrorToDb, and a flagged card error goes to LogErrorToDb.
 * GetTransactions builds a query string, copies the service's rows into a log, passes the log with
 * its ids to the deposit update, and then filters locally for conditions the query cannot express.
 */
#region

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using FrameworkBO.CardProc;
using cyviRix.Framework.Interfaces;
using cyviRix.Prm.BusinessObject;
using Neo.Core;

#endregion

namespace FrameworkBO.Util.CreditCard {
    ///<summary>
    /// Gets a credit card transaction history.
    ///</summary>
    internal class CreditCardTransactionHistory : CreditCardBase {
        /// <summary>
        /// Default Constructor.
        /// </summary>
        public CreditCardTransactionHistory() { }

        /// <summary>
        /// Constructor with parameters.
        /// </summary>
        /// <param name="className">The class that is using this object.</param>
        /// <param name="methodName">The method that is using this object.</param>
        /// <param name="requestMessage">The request message serialized xml object.</param>
        /// <param name="idbContext">The database context.</param>
        public CreditCardTransactionHistory(string className, string methodName, string requestMessage, cyviRix.Framework.Interfaces.IDBContext idbContext)
            : base(className, methodName, requestMessage, idbContext) {}

        /// <summary>
        /// Gets a credit card trasnaction status.
        /// </summary>
        /// <returns></returns>
        public string GetTransactionStatus() {
            // Every step runs inside this try, including the casts, the service call and the code
            // lookup, so any failure ends in the catch below and the caller still gets
            // ResponseMessage rather than an exception.
            try {

                // The base object must have been built from a request of this type; any other
                // request type throws InvalidCastException here, which the catch handles.
                GetTransactionStatusRequestType inputArgs = (GetTransactionStatusRequestType)InputArguments;
                GetTransactionStatusResponseType outputArgs = (GetTransactionStatusResponseType)OutputArguments;

                // The full detail call is keyed by the requested TxID alone, and the two trailing
                // nulls fill argument slots this call does not use. The `as` cast gives null when
                // the reply is missing or of another type, so later code checks for null.
                api_TransactionFullDetailResponse serviceResponse =
                CallServiceEndPoint(CreditCardServiceCall.cardClient_Transaction_FullDetail, inputArgs.TxID, null, null) as api_TransactionFullDetailResponse;

                // The output is written only when the call is judged successful; a failed call
                // leaves every output field as the base created it.
                if (IsCreditCardServiceCallSuccessful(serviceResponse)) {
                    // A successful reply can still lack a Transaction, so both the reply and its
                    // Transaction are checked before any field is read.
                    if (serviceResponse != null && serviceResponse.Transaction != null) {
                        outputArgs.TxID = serviceResponse.Transaction.ID;
                        outputArgs.TXN_CODE = serviceResponse.Transaction.TXN_CODE;
                        outputArgs.TxType = serviceResponse.Transaction.TxType;
                        outputArgs.TXN_DATETIME = serviceResponse.Transaction.TXN_DATETIME;
                        outputArgs.ConsentID = serviceResponse.Transaction.ConsentID;
                        string message;
                        string explaination;
                        // The raw TXN_CODE is copied through unchanged, and a readable message and
                        // explanation are derived from its leading digits as an extra pair of
                        // fields.
                        GetTxMessageAndExplaination(serviceResponse.Transaction.TXN_CODE, out message, out explaination);
                        outputArgs.CodeMessage = message;
                        outputArgs.Explaination = explaination;
                    }
                    else {
                        // A successful call with no transaction gets explicit empty values: zero
                        // ids, empty strings and DateTime.MinValue. This lets the caller tell
                        // "found nothing" apart from a failed call, which leaves the fields
                        // untouched.
                        outputArgs.TxID = 0;
                        outputArgs.TXN_CODE = string.Empty;
                        outputArgs.TxType = string.Empty;
                        outputArgs.TXN_DATETIME = DateTime.MinValue;
                        outputArgs.ConsentID = 0;
                        outputArgs.CodeMessage = string.Empty;
                        outputArgs.Explaination = string.Empty;
                    }
                }

                // Runs after both the success and failure paths, so a card error recorded during
                // the service call is written to the database even when no exception was thrown.
                if (IsCreditCardError())
                    LogErrorToDb();
            }
                catch (Exception e) {
                    // The exception is logged in both ways: LogError takes the exception itself,
                    // then LogErrorToDb writes the error record.
                    LogError(e);
                    LogErrorToDb();
                }

            // ResponseMessage is returned on every path, so callers must inspect its content for
            // errors rather than rely on an exception.
            return ResponseMessage;
        }

        /// <summary>
        /// Determines the code's text for the TXN_CODE part of transaction history.
        /// </summary>
        /// <param name="txnCode">The transaction code.</param>
        /// <param name="message">Out parameter for the transaction code.</param>
        /// <param name="explaination">Out parameter for the transaction explanation.</param>
        private void GetTxMessageAndExplaination(string txnCode, out string message, out string explaination) {

            // Both out values start empty, so null, blank, non-numeric and unlisted codes all
            // leave at least an empty explanation instead of null.
            message = string.Empty;
            explaination = string.Empty;

            // A null, empty or whitespace-only code skips all lookup and returns the two empty
            // strings set above.
            if (string.IsNullOrWhiteSpace(txnCode) == false) {
                // Only the first three characters decide the lookup, and shorter codes are used
                // whole; for example "2051234" gives "205", and "12" stays "12".
                var matchTxnCode = txnCode.Substring(0, Math.Min(txnCode.Length, 3));
                int numericCode = 0;

                // int.TryParse accepts a leading sign and surrounding whitespace, so "-12" parses
                // to -12 and falls to the default case, while "A12" fails and goes to the
                // non-numeric branch.
                if (int.TryParse(matchTxnCode, out numericCode)) {

                    // Each listed code sets a fixed message and explanation pair. Any code missing
                    // from the list, such as 219 or 316, reaches the default case and gets a
                    // message naming the number.
                    switch (numericCode) {
                        case 200:
                            message = "Authorization Declined";
                            explaination = "Declined Cardholder's bank did not approve transaction.";
                            break;
                        case 201:
                            message = "Call Voice Operator";
                            explaination = "Authorizer needs more information for approval.";
                            break;
                        case 202:
                            message = "Hold - Call Card";
                            explaination = "Issuer does not want that card used. Call for further instructions.";
                            break;
                        case 203:
                            message = "Call Voice Oper";
                            explaination = "Authorizer did't respond within allotted time.";
                            break;
                        case 204:
                            message = "Invalid Card No";
                            explaination = "Account stripe is invalid.";
                            break;
                        case 205:
                            message = "Invalid Exp Date";
                            explaination = "Expiration date is either incorrect format or prior to today.";
                            break;
                        case 206:
                            message = "Invalid ICA No";
                            explaination = "Invalid International Control Account number.";
                            break;
                        case 207:
                            message = "Invalid ABA No";
                            explaination = "Invalid American Banking Association number.";
                            break;
                        case 208:
                            message = "Invalid PIN No";
                            explaination = "The Personal ID Number for a debit transaction is incorrect.";
                            break;
                        case 209:
                            message = "Invalid Bank MID";
                            explaination = "The Bank Merchant ID is incorrect.";
                            break;
                        case 210:
                            message = "Invalid Term No";
                            explaination = "The merchant ID is not valid or active.";
                            break;
                        case 211:
                            message = "Invalid Amount";
                            explaination = "Amount is either: equal to 0 has no decimal has decimal in wrong place";
                            break;
                        case 212:
                            message = "Invalid State CD";
                            // Code 212 is the only listed case with an empty explanation, so
                            // callers see a message with no explanation text for it.
                            explaination = "";
                            break;
                        case 213:
                            message = "Invalid Tran Fmt";
                            explaination = "The transaction format is't valid typically invalid SIC code.";
                            break;
                        // Code 214 has the same message and explanation text as code 602 further
                        // down, so the text alone cannot tell these two codes apart.
                        case 214:
                            message = "Call Voice Oper";
                            explaination = "Authorization center cannot be reached.";
                            break;
                        case 215:
                            message = "Lost or Stolen Card";
                            explaination = "Card has been reported lost or stolen.";
                            break;
                        case 216:
                            message = "Invalid PI";
                            explaination = "Personal ID code is incorrect.";
                            break;
                        case 217:
                            message = "Over Credit Flr";
                            explaination = "Amount requested exceeds credit limit.";
                            break;
                        case 218:
                            message = "Request Denied";
                            explaination = "Transaction is not valid for this authorizer.";
                            break;
                        case 220:
                            message = "Not Online to ??";
                            explaination = "Fatal communications error.";
                            break;
                        case 240:
                            message = "Card Not on File";
                            explaination = "Retail Issued account number does not exist.";
                            break;
                        case 248:
                            message = "CVC2/CID Error";
                            explaination = "CVC2 or CID data entered is not correct for the card.";
                            break;
                        // Codes in the 300 range describe field-level format checks on the
                        // request, such as expiry month range, amount length and stripe length;
                        // several of them share one message and differ only in explanation.
                        case 300:
                            message = "Invalid Term ID";
                            explaination = "First 2 digits of MID not equal to F. or K.";
                            break;
                        // Code 301 has the same message text as code 205, "Invalid Exp Date", but
                        // a different explanation.
                        case 301:
                            message = "Invalid Exp Date";
                            explaination = "Two digit month not between 01 and 12.";
                            break;
                        case 302:
                            message = "Card Expired";
                            explaination = "Card date prior to system date.";
                            break;
                        case 303:
                            message = "Amount Entry Err";
                            explaination = "Amount length not between 3 and 8 digits.";
                            break;
                        case 304:
                            message = "Amount Entry Err";
                            explaination = "Amount either has no decimal more than one or it is positioned.";
                            break;
                        case 305:
                            message = "Amount Entry Err";
                            explaination = "Amount contains non-numeric characters.";
                            break;
                        case 306:
                            message = "Invalid Card Account";
                            explaination = "Mag stripe contains non-numeric characters.";
                            break;
                        case 307:
                            message = "Invalid Card Account";
                            explaination = "Mag stripe is less than 5 char long.";
                            break;
                        case 308:
                            message = "Invalid Card Account";
                            explaination = "Mag stripe does not pass MOD 10 check.";
                            break;
                        case 309:
                            message = "Invalid Term ID";
                            explaination = "Terminal ID not found in terminal file.";
                            break;
                        case 310:
                            message = "Invalid Card\tAccount";
                            explaination = "Mag stripe is incorrect length.";
                            break;
                        case 311:
                            message = "Call Center";
                            explaination = "Host couldn't read terminal file within specified time.";
                            break;
                        case 312:
                            message = "Invalid Card";
                            explaination = "Account # can't be found in BIN table.";
                            break;
                        case 313:
                            message = "Invalid Store";
                            explaination = "12 digit merchant/store # not found in file.";
                            break;
                        case 314:
                            message = "Call Center";
                            explaination = "Host could't read store file within specified time.";
                            break;
                        case 315:
                            message = "Inv Tran Code";
                            explaination = "Tran Code not supported for that card type.";
                            break;
                        case 317:
                            message = "Invalid Card Discover";
                            explaination = "Not set up for draft capture or no subscriber number.";
                            break;
                        case 318:
                            message = "Invalid Card Length";
                            explaination = "Length does not match routing table specification.";
                            break;
                        case 319:
                            message = "Invalid Amount";
                            explaination = "Transaction amount all zeroes.";
                            break;
                        case 320:
                            message = "Invalid Format";
                            explaination = "Missing field separator or ETX.";
                            break;
                        case 321:
                            message = "Inv or Missng Auth Code";
                            explaination = "Authorization code is missing or incorrect on a prior sale.";
                            break;
                        case 322:
                            message = "Inv Industry Data";
                            explaination = "Industry specific data is incorrect.";
                            break;
                        case 323:
                            message = "Invalid Trans Class";
                            explaination = "Transaction class is not F financial.";
                            break;
                        case 324:
                            message = "Invalid MSDI";
                            explaination = "Market specific data indicator is not H, A, F, or P.";
                            break;
                        case 325:
                            message = "Invalid Duratio";
                            explaination = "Duration is not 01-99";
                            break;
                        case 326:
                            message = "Inv Pref Cust Ind";
                            explaination = "Preferred customer indicator is not Y or N.";
                            break;
                        case 327:
                            message = "Inv Card Type or Revers";
                            explaination = "A Partial Reversal was attempted for a non-Visa card.";
                            break;
                        case 328:
                            // Codes 328 and 329 have different messages but the same cut-off
                            // explanation string, so their explanations alone cannot tell them
                            // apart.
                            message = "Inv Industry Incrmtl";
                            explaination = "An incremental authorization was attempted for an industry other tha";
                            break;
                        case 329:
                            message = "Inv Industry Reversl";
                            explaination = "An incremental authorization was attempted for an industry other tha";
                            break;
                        case 330:
                            message = "PSRF Rec Not Found";
                            explaination = "An Incremental or Reversal authorization was attempted against a";
                            break;
                        case 331:
                            message = "Inv Folio No Hotel";
                            explaination = "Folio number is not a 6 digit numeric field.";
                            break;
                        case 332:
                            message = "Inv Charge Des Hotel";
                            explaination = "Charge descriptor field is not 2 digit numeric.";
                            break;
                        case 333:
                            message = "Inv Industry No Show";
                            explaination = "A No Show transaction was attempted for an industry other than lodging or";
                            break;
                        case 334:
                            message = "Inv Card Type Market";
                            explaination = "Market specific data is present for other than Visa card.";
                            break;
                        case 335:
                            message = "Invalid Vehicle No";
                            explaination = "Vehicle number is not 5 digit numeric field.";
                            break;
                        case 336:
                            message = "Invalid Odometer No";
                            explaination = "Odometer field is not 6 digit numeric.";
                            break;
                        case 337:
                            message = "Invalid Driver No";
                            explaination = "Driver number is not 6 digit numeric or 4 digit with 2 leading spaces.";
                            break;
                        case 338:
                            message = "Inv Mssng MO TO No";
                            explaination = "Order number is missing or contains invalid data.";
                            break;
                        case 339:
                            message = "Inv Comb SIC-MO-TO";
                            explaination = "Invalid Transaction Type indicator for a mail order only SIC code under";
                            break;
                        case 340:
                            message = "Reversal Auth Exists";
                            explaination = "A second reversal authorization was attempted, only one is permitted.";
                            break;
                        case 341:
                            message = "Inv Amount-Reversal";
                            explaination = "Reversal amount is invalid or greater than original authorization amount.";
                            break;
                        case 342:
                            message = "Inv PIN Capability";
                            explaination = "PIN capability field contains invalid data.";
                            break;
                        case 343:
                            message = "Inv Auth Char Ind";
                            explaination = "Auth Characteristics Indicator field contains invalid data.";
                            break;
                        case 344:
                            message = "Trans ID Not Numeric";
                            explaination = "Transaction ID field contains non-numeric data.";
                            break;
                        case 345:
                            message = "Trans ID Not Match";
                            explaination = "Transaction ID does not match original authorization.";
                            break;
                        case 346:
                            message = "Inv BankNet Ref No";
                            explaination = "BankNet reference number contains invalid data or does not match original";
                            break;
                        case 347:
                            message = "Duration greater than 99 Days";
                            explaination = "Duration field greater than 99.";
                            break;
                        case 348:
                            message = "MSDI Not Match CPS";
                            explaination = "Market specific data indicator does not match CPS type.";
                            break;
                        case 349:
                            message = "Ind Cd Not Match CPS";
                            explaination = "Industry code does not match custom payment service type.";
                            break;
                        case 350:
                            message = "Inc-Rev Not Manual";
                            explaination = "Incremental or reversal auths are not permitted for manual entry.";
                            break;
                        case 353:
                            message = "Prem Not Allowed";
                            explaination = "Must use a special SIC code to accept Premier MC cards.";
                            break;
                        case 357:
                            message = "Card-Store Invalid";
                            explaination = "Retail Issued account number not valid for that Store number.";
                            break;
                        case 358:
                            message = "Amex Not Allowed";
                            explaination = "Amex capture not equal to C, A, or P or SE# missing.";
                            break;
                        case 359:
                            message = "Diners Not Allowed";
                            explaination = "Diners capture not equal to C or D.";
                            break;
                        case 360:
                            message = "Car Blnc Not Allowed";
                            explaination = "Carte Blanche capture is not equal to C or D.";
                            break;
                        case 361:
                            message = "JCB Not Allowed";
                            explaination = "JCB capture is not equal to C or D.";
                            break;
                        case 362:
                            message = "Invalid EC Data";
                            explaination = "Invalid Electronic Commerce Data";
                            break;
                        // Codes 506 to 519 carry connection, header and credential conditions
                        // reported by the intermediate gateway named in the strings, rather than
                        // issuer decisions.
                        case 506:
                            message = "Connection to the Authorization Host Lost";
                            explaination = "NetConnect lost the connection to the PNS Host.";
                            break;
                        case 507:
                            message = "The request contained an unknown merchant-terminal-userid combo";
                            explaination = "The Merchant ID is not a known NetConnect Merchant ID.";
                            break;
                        case 509:
                            message = "Unable to Connect to the Authorization Host";
                            explaination = "NetConnect was unable to connect to the PNS Host.";
                            break;
                        case 510:
                            message = "Get Not Supported";
                            explaination = "NetConnect doesnt support the HTTP GET request.";
                            break;
                        case 511:
                            message = "Invalid MIME Header";
                            explaination = "NetConnect was unable to determine the value of a given MIME header.";
                            break;
                        case 512:
                            message = "Missing MIME Header";
                            explaination =
                                "NetConnect was unable to complete the transaction due to missing MIME header information.";
                            break;
                        case 513:
                            message = "Unknown Transaction Type";
                            explaination = "NetConnect was unable to determine the transaction type requested.";
                            break;
                        case 514:
                            message = "Invalid Password";
                            explaination = "The password used for the given Merchant ID is not valid.";
                            break;
                        case 515:
                            message = "No Route to the Authorization Host";
                            explaination =
                                "NetConnect is unable to connect to the PNS Host. The network route is unavailable.";
                            break;
                        case 516:
                            message = "NetConnect Internal Error";
                            explaination = "NetConnect has experience an internal error condition.";
                            break;
                        case 517:
                            message = "Connection to the Authorization Host Timed Out";
                            explaination = "NetConnect experienced a time-out condition with the PNS Host.";
                            break;
                        case 518:
                            message = "No Header Record For Existing Connectio";
                            explaination =
                                "The transaction is defined as stateful but is not the header record (indicating that this is a subsequent transaction in a batch upload) but there is no existing socket connection.";
                            break;
                        case 519:
                            message = "Actual MID-TID does not match expected MID/TID";
                            explaination =
                                "The MID and-or TID contained in the MIME Header does not match the MID and/or TID found in the payload.";
                            break;
                        case 602:
                            message = "Call Voice Oper";
                            explaination = "Authorization center cannot be reached.";
                            break;
                        case 692:
                            message = "Auth Down-Retry";
                            explaination = "Debit authorizer temporarily unavailable.";
                            break;
                        case 693:
                            message = "Auth Busy-Retry";
                            explaination = "Queue for debit authorizer too long.";
                            break;
                        case 694:
                            message = "Auth Busy-Retry";
                            explaination = "Debit authorizer not responding in time.";
                            break;
                        // Codes 996, 998 and 999 cover swipe decryption, internet connectivity and
                        // client lookup failures.
                        case 996:
                            message = "Magensa Error";
                            explaination = "Error Occured while tyring to decrypt the Magensa swipe data.";
                            break;
                        case 998:
                            message = "Network Connection";
                            explaination = "Unable to connect to the internet.";
                            break;
                        case 999:
                            message = "Client Not Found";
                            explaination = "Client identifier field is not on system.";
                            break;
                        // The default message includes the parsed number, not the raw text; for
                        // example "019" parses to 19 and the message reads '19'.
                        default:
                            message = "Unknown credit card transaction numeric code '" + numericCode +
                                      "' encountered.";
                            explaination = "";
                            break;
                    }

                }
                else {

                    // A non-numeric code is matched on its first two characters ignoring case, so
                    // "AY7" and "ay" both take the first message. Anything else, for example
                    // "XQ1", gets an unknown-code message quoting the three-character prefix. The
                    // explanation stays empty in both cases.
                    if (string.Compare(matchTxnCode.Substring(0, Math.Min(matchTxnCode.Length, 2)), "AY", true, CultureInfo.InvariantCulture) == 0)
                        message = "xxxxxx Will always return a Y for the AVS response";
                    else
                        message = "Unknown credit card transaction numeric code '" + matchTxnCode + "' encountered.";
                }
            }
        }

        /// <summary>
        /// Gets all the credit card transactions.
        /// </summary>
        /// <returns></returns>
        public string GetTransactions() {
            // All of the query, service call, copying, deposit update and filtering run inside
            // this try, so a failure anywhere still returns ResponseMessage.
            try {

                GetTransactionsRequestType inArgs = (GetTransactionsRequestType)InputArguments;
                GetTransactionsResponseType outArgs = (GetTransactionsResponseType)OutputArguments;

                // Request dates at or before the year-1900 floor are treated as unset, both here
                // and in BuildTransactionParameters.
                DateTime theBegin = inArgs.CreatedOnBegin;
                DateTime theEnd = inArgs.CreatedOnEnd;

                // The end date is pulled up to the begin date only when an end date is set and the
                // begin date is later than it. An inverted range therefore becomes the single
                // begin day, because the end bound later adds one day. With no end date, the begin
                // date stands alone.
                if (DateTime.Compare(theEnd, new DateTime(1900, 1, 1)) > 0 && DateTime.Compare(theBegin, theEnd) > 0)
                    theEnd = theBegin;

                string lastName = inArgs.LastName;
                string firstName = inArgs.FirstName;
                // The deposit filter flag is read here but applied only after the service results
                // come back, because the service query has no matching term for it.
                bool onlyIncludeTransactionsWithoutMatchingDralanoDeposits = inArgs.OnlyIncludeTransactionsWithoutMatchingDralanoDeposits;

                int merchId = inArgs.MerchantId;
                // The status and type names become numeric codes for the query; unknown names give
                // -1, the same as "ALL".
                int txStatus = DetermineTxStatus(inArgs);
                int txType = DetermineTxType(inArgs);

                // The query string carries merchant, status, type, date, name and consent terms;
                // see BuildTransactionParameters for how each term is added or left out.
                StringBuilder transactionParams = BuildTransactionParameters(inArgs, theBegin, theEnd,
                    lastName, firstName, merchId, txStatus, txType);

                // The finished query text is written to the workflow log before the call, so it is
                // recorded even when the call then fails.
                logworkflow(transactionParams);

                // The query goes out as one string, and the `as` cast gives null for a missing or
                // differently typed reply.
                api_TransactionQryResponse serviceResponse =
                CallServiceEndPoint(CreditCardServiceCall.cardClient_Transaction_Query, transactionParams.ToString(), null, null) as api_TransactionQryResponse;

                // A failed call leaves NumRecords and TransactionLog exactly as the base created
                // them.
                if (IsCreditCardServiceCallSuccessful(serviceResponse)) {
                    // Results are built only for a reply reporting at least one record; a null
                    // reply or zero records sets NumRecords to 0 and leaves TransactionLog
                    // unassigned.
                    if (serviceResponse != null && serviceResponse.NumRecords > 0) {
                        outArgs.NumRecords = serviceResponse.NumRecords;
                        // The log array is sized from the reported NumRecords, and
                        // PopulateTransactionLog fills it slot by slot from the reply's
                        // Transactions.
                        outArgs.TransactionLog = new TransactionLogResponseType[serviceResponse.NumRecords];
                        // The ids go into a set, so a transaction id that appears more than once
                        // is passed to the deposit update only once.
                        HashSet<string> ids = new HashSet<string>();

                        PopulateTransactionLog(outArgs, serviceResponse, ids);

                        // The deposit update receives the log and the distinct ids before
                        // filtering, because the deposit filter in DetermineTransactionCounts
                        // reads the DEPOSIT_REFERENCE_NUMBER and DEPOSIT_VOID values on each
                        // entry.
                        UpdateCreditCardTransactionHistoryWithDeposits(outArgs.TransactionLog, ids.ToList());

                        // Filtering runs last and can shrink the log, replace it, or set it to
                        // null with NumRecords 0.
                        DetermineTransactionCounts(inArgs, outArgs, onlyIncludeTransactionsWithoutMatchingDralanoDeposits);
                    }
                    else {
                        // Only the count is reset here; TransactionLog keeps whatever value the
                        // response object already held.
                        outArgs.NumRecords = 0;
                    }

                }

                // Card errors recorded by the service call are logged even when the call returned
                // without an exception.
                if (IsCreditCardError())
                    LogErrorToDb();
            }
                    catch (Exception e) {
                        // Both logging calls run for any exception, including a cast failure or an
                        // index error while copying rows.
                        LogError(e);
                        LogErrorToDb();
                    }

                // ResponseMessage is returned on every path, whether rows were found, filtered
                // away or an error occurred.
                return ResponseMessage;
            }

        /// <summary>
        /// Determines the transaction count to return.
        /// </summary>
        /// <param name="inArgs">The in arguments.</param>
        /// <param name="outArgs">The out arguments.</param>
        /// <param name="onlyIncludeTransactionsWithoutMatchingDralanoDeposits">Flags whether to return all records or only the ones without deposit uids.</param>
        private static void DetermineTransactionCounts(GetTransactionsRequestType inArgs,
            GetTransactionsResponseType outArgs, bool onlyIncludeTransactionsWithoutMatchingDralanoDeposits) {

            //If filtering for transactions with a status of AUTHOK only filter out the ones to return from the clearing house that don't have a status of authok.
            //This is done as a secondary filter step because the web service call doesn't have a way to specifically query "Not Online to Authorizer" 
            //or some other authorization status for that matter.
            if (inArgs.TxStatusName.ToUpper() == "AUTHOK" && outArgs.NumRecords > 0) {
                // The first pass only counts matching rows, so the replacement array can be
                // allocated at its exact size; the status is trimmed and upper-cased, so " authok"
                // also matches.
                int count = 0;
                foreach (TransactionLogResponseType response in outArgs.TransactionLog) {
                    if (response.TxSTATUS.Trim().ToUpper() == "AUTHOK")
                        count++;
                }

                // The count decides between a narrowed array and an empty result.
                if (count > 0) {
                    int i = 0;
                    var overwriteTransactionLog = new TransactionLogResponseType[count];

                    // The second pass must use the same test as the counting pass; otherwise the
                    // index would overrun or leave null slots in the new array.
                    foreach (TransactionLogResponseType response in outArgs.TransactionLog) {
                        if (response.TxSTATUS.Trim().ToUpper() == "AUTHOK") {
                            overwriteTransactionLog[i] = response;
                            i++;
                        }
                    }

                    // NumRecords is kept equal to the new array length, which the deposit filter
                    // below relies on through its NumRecords > 0 guard.
                    outArgs.NumRecords = count;
                    outArgs.TransactionLog = overwriteTransactionLog;
                }
                else {
                    // When no row is AUTHOK, the log becomes null, not an empty array, so callers
                    // must handle a null TransactionLog.
                    outArgs.NumRecords = 0;
                    outArgs.TransactionLog = null;
                }
            }

            //If filtering for transactions with or without a deposit UID we've got to filter out those element when a status is a match..
            //This is done as a secondary filter step because the web service call doesn't have a way to specifically query the existance of "deposit uid" data
            if (onlyIncludeTransactionsWithoutMatchingDralanoDeposits && outArgs.NumRecords > 0) {
                // This filter runs on the log left by the AUTHOK step, so the two filters combine.
                // The NumRecords > 0 guard skips it when the first filter already emptied the log.
                int count = 0;
                foreach (TransactionLogResponseType response in outArgs.TransactionLog) {
                    // A row is kept in one of two cases: a VOID row that has a deposit reference
                    // whose deposit is not voided, or a non-VOID row with no deposit reference.
                    // For example, a SETTLED row with an empty reference is kept, and a VOID row
                    // with an empty reference is dropped.
                    if (string.Compare(response.TxSTATUS, "VOID", true, CultureInfo.InvariantCulture) == 0 && string.IsNullOrWhiteSpace(response.DEPOSIT_REFERENCE_NUMBER) ==
                        false && response.DEPOSIT_VOID == false) {
                        count++;
                    }
                    else if (string.Compare(response.TxSTATUS, "VOID", true, CultureInfo.InvariantCulture) != 0 && string.IsNullOrWhiteSpace(response.DEPOSIT_REFERENCE_NUMBER) == true) {
                        count++;
                    }
                }

                // The result follows the same sizing rule as the AUTHOK filter: an exact-size
                // array when any row matches, otherwise NumRecords 0 and a null log.
                if (count > 0) {
                    int i = 0;
                    var overwriteTransactionLog = new TransactionLogResponseType[count];
                    // The two branches here must repeat the counting conditions exactly, so that i
                    // ends equal to count.
                    foreach (TransactionLogResponseType response in outArgs.TransactionLog) {
                        if (string.Compare(response.TxSTATUS, "VOID", true, CultureInfo.InvariantCulture) == 0 && string.IsNullOrWhiteSpace(response.DEPOSIT_REFERENCE_NUMBER) ==
                false && response.DEPOSIT_VOID == false) {
                            overwriteTransactionLog[i] = response;
                            i++;
                        }  else if (string.Compare(response.TxSTATUS, "VOID", true, CultureInfo.InvariantCulture) != 0 && string.IsNullOrWhiteSpace(response.DEPOSIT_REFERENCE_NUMBER) == true) {
                            overwriteTransactionLog[i] = response;
                            i++;
                        }
                    }

                    outArgs.NumRecords = count;
                    outArgs.TransactionLog = overwriteTransactionLog;
                }
                else {
                    // As with the AUTHOK filter, no surviving rows gives a null log rather than an
                    // empty array.
                    outArgs.NumRecords = 0;
                    outArgs.TransactionLog = null;
                }
            }
        }

        /// <summary>
        /// Populated the transaction log objects.
        /// </summary>
        /// <param name="outArgs">The out arguments we need to populate the transaction logs in.</param>
        /// <param name="serviceResponse">The service response which contains the transaction log records.</param>
        /// <param name="ids">The id's of the transactions</param>
        private void PopulateTransactionLog(GetTransactionsResponseType outArgs,
                api_TransactionQryResponse serviceResponse,
                HashSet<string> ids)
        {
            // i is the next free slot, so the rows keep the order in which the service returned
            // them.
            int i = 0;
            // Each entry of the reply is written to outArgs.TransactionLog[i]. That array was
            // sized from NumRecords, so the two counts are expected to agree; an extra entry would
            // throw, and the caller's catch would handle it.
            foreach (api_Transaction serviceTransaction in serviceResponse.Transactions) {
                string cardName;
                // A blank card type gives an empty card name instead of calling
                // DetermineCardNameByCardType.
                if (string.IsNullOrWhiteSpace(serviceTransaction.CARD_TYPE) == false) {
                    cardName = DetermineCardNameByCardType(serviceTransaction.CARD_TYPE);
                }
                else
                    cardName = string.Empty;

                // Most fields are copied straight from the service row. The responsible party
                // names and deposit fields start as placeholders, and the names are filled in just
                // below.
                outArgs.TransactionLog[i] = new TransactionLogResponseType() {
                    ID = serviceTransaction.ID, //this value is different from DralanoTxId
                    SEQ_NO = serviceTransaction.SEQ_NO,
                    RESP_PARTY_LAST_NAME = string.Empty,
                    RESP_PARTY_FIRST_NAME = string.Empty,
                    ACCT_LAST_NAME = serviceTransaction.ACCT_LAST_NAME,
                    ACCT_FIRST_NAME = serviceTransaction.ACCT_FIRST_NAME,
                    ACCT_NO = serviceTransaction.ACCT_NO,
                    EXP_DATE = serviceTransaction.EXP_DATE,
                    AMOUNT = serviceTransaction.AMOUNT,
                    TXN_DATE = serviceTransaction.TXN_DATE,
                    TXN_TIME = serviceTransaction.TXN_TIME,
                    TXN_DATETIME = serviceTransaction.TXN_DATETIME,
                    TXN_CODE = serviceTransaction.TXN_CODE,
                    BatchNO = serviceTransaction.BatchNO,
                    BatchStatus = serviceTransaction.BatchStatus,
                    BatchLogID = serviceTransaction.BatchLogID,
                    CARD_TYPE = serviceTransaction.CARD_TYPE,
                    CARD_NAME = cardName,
                    CardPresent = serviceTransaction.CardPresent,
                    SALE_TAX = serviceTransaction.SALE_TAX,
                    SURCHARGE = serviceTransaction.SURCHARGE,
                    CASHBACK = serviceTransaction.CASHBACK,
                    TxSTATUS = serviceTransaction.TxSTATUS,
                    TxLOCK = serviceTransaction.TxLOCK,
                    REF_ID = serviceTransaction.REF_ID,
                    RP_UID = serviceTransaction.RPGUID,
                    RefTxID = serviceTransaction.RefTxID,
                    MerchID = serviceTransaction.MerchID,
                    SERVER = serviceTransaction.SERVER,
                    TIP = serviceTransaction.TIP,
                    CreatedOn = serviceTransaction.CreatedOn,
                    LastChangedOn = serviceTransaction.LastChangedOn,
                    LAST_CHANGED_BY = serviceTransaction.LAST_CHANGED_BY,
                    Origin = serviceTransaction.Origin,
                    UserID = serviceTransaction.UserID,
                    IsLocked = serviceTransaction.IsLocked,
                    PAYMENT_TYPE = serviceTransaction.PAYMENT_TYPE,
                    TxType = serviceTransaction.TxType,
                    ConsentID = serviceTransaction.ConsentID,
                    PreAuthID = serviceTransaction.PreAuthID,
                    AcctHolderID = serviceTransaction.AcctHolderID,
                    EndCustID = serviceTransaction.EndCustID,
                    Flags = serviceTransaction.Flags,
                    AVSr = serviceTransaction.AVSr,
                    CVVr = serviceTransaction.CVVr,
                    PrepaidBalance = serviceTransaction.PrepaidBalance,
                    //new attributes for partial approval
                    PartialAuthApproved = serviceTransaction.PartialAuthApproved,
                    HAuthorizedAmount = serviceTransaction.HAuthorizedAmount,
                    IsPartialApproval = serviceTransaction.IsPartialApproval,
                    //default values
                    DEPOSIT_REFERENCE_NUMBER = string.Empty,
                    DEPOSIT_UID = string.Empty,
                    DEPOSIT_VOID=false,
                    CCTH_ISVOID = false,
                    CCTH_APP_SUBMITTING_PAYMENT=Convert.ToInt32(cyviRix.Prm.BusinessObject.CreditCardTransactionHistoryBase.SourceOfPayments.EOBSECUREWEBSITE).ToString()
                };
                
                // The id is added as a string, and the set ignores repeats.
                ids.Add(serviceTransaction.ID.ToString());

                //Get the guaranteed responsible party last and first name parts.
                string lastName;
                string firstName;
                // The names are looked up from the row's RPGUID and REF_ID and then overwrite the
                // empty name placeholders set in the new entry.
                GetResponsiblePartyFirstAndLastName(serviceTransaction.RPGUID, serviceTransaction.REF_ID, out lastName,
                    out firstName);

                outArgs.TransactionLog[i].RESP_PARTY_LAST_NAME = lastName;
                outArgs.TransactionLog[i].RESP_PARTY_FIRST_NAME = firstName;

                // The slot advances only after the entry and its names are complete.
                i++;
            }
        }

        /// <summary>
        /// Logs the credit card transaction query parameters to the workflow.
        /// </summary>
        /// <param name="transactionQuery">The string builder with the constructed query</param>
        private void logworkflow(StringBuilder transactionQuery) {
            // Nothing is built or written when workflow logging is off.
            if (LogWorkFlow) {
                List<string> workflowSteps = new List<string>();
                // The whole query string is stored as one step of the "Credit Card Query" section.
                workflowSteps.Add(string.Format("Transaction Query : {0}", transactionQuery.ToString()));
                AddWorkFlowLogSectionWithSteps("Credit Card Query", workflowSteps);
            }
        }

        /// <summary>
        /// Builds the transaction parameter for the server call to the clearing house.
        /// </summary>
        /// <param name="inArgs">The in parameters.</param>
        /// <param name="createdOnBegin">The created on begin date.</param>
        /// <param name="createdOnEnd">The created on end date.</param>
        /// <param name="lastName">The last name.</param>
        /// <param name="firstName">The first name.</param>
        /// <param name="merchantId">The merchant id.</param>
        /// <param name="txStatus">The transaction status.</param>
        /// <param name="txType">The transaction type.</param>
        /// <returns></returns>
        private static StringBuilder BuildTransactionParameters(GetTransactionsRequestType inArgs, DateTime createdOnBegin, DateTime createdOnEnd,
            string lastName, string firstName, int merchantId, int txStatus , int txType) {

            // The query is a chain of terms joined by &&. The merchant, status and type terms are
            // always present, and the others are added only when their inputs are set.
            StringBuilder transactionParams = new StringBuilder();
            // For example, merchant 12, status -1 and type 2 give "(A=12)&&(B=-1)&&(K=2)"; -1 is
            // sent as a value, not left out.
            transactionParams.AppendFormat($"(A={merchantId})&&(B={txStatus})&&(K={txType})");

            // The begin date is added only when it is strictly after the year-1900 floor, and only
            // its MM/dd/yyyy date part is used, so the time of day is dropped.
            if (DateTime.Compare(createdOnBegin, new DateTime(1900, 1, 1)) > 0) {
                transactionParams.AppendFormat($"&&(C>'{createdOnBegin.ToString("MM/dd/yyyy")}')");
            }

            if (DateTime.Compare(createdOnEnd, new DateTime(1900, 1, 1)) > 0) {
                // The end bound is the day after the end date with a strict less-than comparison,
                // so rows from any time on the end date are included.
                transactionParams.AppendFormat($"&&(C<'{(createdOnEnd.Date.AddDays(1)).ToString("MM/dd/yyyy")}')");
            }

            if (string.IsNullOrWhiteSpace(lastName) == false) {
                // Apostrophes are doubled before the name goes inside the quoted prefix match; for
                // example "ab'c" becomes "&&(D LIKE 'ab''c%')".
                transactionParams.AppendFormat("&&(D LIKE '{0}%')", lastName.Replace("'", "''"));
            }

            if (string.IsNullOrWhiteSpace(firstName) == false) {
                // The first name follows the same quoting and prefix rule as the last name, under
                // its own term.
                transactionParams.AppendFormat("&&(J LIKE '{0}%')", firstName.Replace("'", "''"));
            }

            // A consent id of zero or more adds a P term, so 0 also filters; any negative id
            // leaves the term out.
            if(inArgs.ConsentId >=0)
                transactionParams.AppendFormat($"&&(P={inArgs.ConsentId.ToString()})");

            // The builder itself is returned, and the caller both logs its text and sends it.
            return transactionParams;
        }

        /// <summary>
        /// Determines the credit card transaction type from input paramter.
        /// </summary>
        /// <param name="inArgs">The input arguments.</param>
        /// <returns></returns>
        private static int DetermineTxType(GetTransactionsRequestType inArgs) {
            // Any name not matched below keeps -1, the same code "ALL" gives.
            int txType = -1;
            // Names are trimmed and compared ignoring case, so " ccsale " maps to 2. A null
            // TxTypeName would throw at Trim and reach the caller's catch.
            if (string.Compare(inArgs.TxTypeName.Trim(), "ALL", StringComparison.InvariantCultureIgnoreCase) == 0) {
                txType = -1;
            }
            else if(string.Compare(inArgs.TxTypeName.Trim(), "CCAUTHONLY", StringComparison.InvariantCultureIgnoreCase) == 0)
            {
                txType = 1;
            }
            else if(string.Compare(inArgs.TxTypeName.Trim(), "CCSALE", StringComparison.InvariantCultureIgnoreCase) == 0)
            {
                txType = 2;
            }
            else if(string.Compare(inArgs.TxTypeName.Trim(), "CCFORCE", StringComparison.InvariantCultureIgnoreCase) == 0)
            {
                txType = 3;
            }
            else if(string.Compare(inArgs.TxTypeName.Trim(), "CCVOICE", StringComparison.InvariantCultureIgnoreCase) == 0)
            {
                txType = 4;
            }
            else if(string.Compare(inArgs.TxTypeName.Trim(), "CCADJUST", StringComparison.InvariantCultureIgnoreCase) == 0)
            {
                txType = 5;
            }
            else if(string.Compare(inArgs.TxTypeName.Trim(), "CCCREDIT", StringComparison.InvariantCultureIgnoreCase) == 0)
            {
                txType = 6;
            }

            return txType;
        }

        /// <summary>
        /// Determines the credit card status from input parameter.
        /// </summary>
        /// <param name="inArgs">The in arguments.</param>
        /// <returns></returns>
        private static int DetermineTxStatus(GetTransactionsRequestType inArgs) {
            // Any status name not listed below keeps -1, which means no status term narrows the
            // query.
            int txStatus = -1;

            //Both 'AUTHOK' and 'ALL' are the same. 'AUTHOK' gets filtered for post processing.
            if (string.Compare(inArgs.TxStatusName.Trim(), "AUTHOK", StringComparison.InvariantCultureIgnoreCase) == 0) {
                // "AUTHOK" sends -1 like "ALL" on purpose; DetermineTransactionCounts then keeps
                // only the AUTHOK rows from the wider result.
                txStatus = -1;
            }
            else if (string.Compare(inArgs.TxStatusName.Trim(), "ALL", StringComparison.InvariantCultureIgnoreCase) == 0) {
                txStatus = -1;
            }
            else if(string.Compare(inArgs.TxStatusName.Trim(), "OPEN", StringComparison.InvariantCultureIgnoreCase) == 0) {
                txStatus = 1;
            } 
            else if(string.Compare(inArgs.TxStatusName.Trim(), "SETTLED", StringComparison.InvariantCultureIgnoreCase) == 0) {
                txStatus = 2;
            }
            else if(string.Compare(inArgs.TxStatusName.Trim(), "FAILED", StringComparison.InvariantCultureIgnoreCase) == 0) {
                txStatus = 3;
            }
            else if(string.Compare(inArgs.TxStatusName.Trim(), "LOCKED", StringComparison.InvariantCultureIgnoreCase) == 0) {
                txStatus = 4;
            }
            else if(string.Compare(inArgs.TxStatusName.Trim(), "VOID", StringComparison.InvariantCultureIgnoreCase) == 0) {
                txStatus = 5;
            }

            return txStatus;
        }

        /// <summary>
        /// Voids a credit card transaction.
        /// </summary>
        /// <returns></returns>
        public string TransactionVoid() {
            // The whole void sequence is guarded, so any failure in the lookup, a service call or
            // the local void is logged and ResponseMessage is still returned.
            try {

                // The request supplies the deposit uid, and the response receives the resulting
                // transaction id and deposit uid.
                TransactionVoidRequestType inArgs = (TransactionVoidRequestType)InputArguments;
                TransactionVoidResponseType outArgs = (TransactionVoidResponseType)OutputArguments;

                //first add this deposit attempt to the workflow so that we can track it.
                InitializeWorkFlowLog(inArgs, "Void transaction");

                Guid depositUid;
                // The parse result is not checked; the lookup below gets whatever value TryParse
                // leaves in depositUid.
                Guid.TryParse(inArgs.DepositUid.Trim(), out depositUid);

                // The clearing house id comes from the local history row for this deposit; a value
                // of zero or less skips every call and leaves the output empty.
                int txId = GetDralanoCreditCardTransactionHistoryTxId(depositUid);

                if (txId > 0) {
                    // The current state on the clearing house decides the action, so it is fetched
                    // before any credit or void.
                    api_TransactionFullDetailResponse fullDetailResponse =
                        CallServiceEndPoint(CreditCardServiceCall.cardClient_Transaction_FullDetail, txId, null, null) as api_TransactionFullDetailResponse; 

                    // The status branches run only for a successful reply that carries a
                    // Transaction; other non-null replies fall to the else-if further down.
                    if (IsCreditCardServiceCallSuccessful(fullDetailResponse) && fullDetailResponse != null && fullDetailResponse.Transaction != null) {
                        // The credit uses the full original amount from the clearing house, not an
                        // amount taken from the request.
                        decimal creditAmount = fullDetailResponse.Transaction.AMOUNT;
                        string creditCardStatus = fullDetailResponse.Transaction.TxSTATUS;

                        // SETTLED, OPEN and VOID are compared ignoring case; each leads to a
                        // different clearing house action before the local void.
                        if (string.Compare(creditCardStatus, "SETTLED", true, CultureInfo.InvariantCulture) == 0) {
                            //credit card clearing house call to do a refund on the transaction
                            api_TransactionCreditResponse creditResponse =
                                CallServiceEndPoint(CreditCardServiceCall.cardClient_Transaction_ApplyCredit, txId,
                                    creditAmount, null) as api_TransactionCreditResponse;

                            // A failed or non-null-but-unsuccessful credit call skips both the
                            // output and the local void, so the local record stays as it was.
                            if (IsCreditCardServiceCallSuccessful(creditResponse) &&
                                creditResponse != null) {
                                // A declined credit stores the service's error message, code and
                                // response text through UpdateErrorObject, and the final
                                // IsCreditCardError check decides whether to log it.
                                if (creditResponse.TxApproved == false)
                                    UpdateErrorObject("Transaction_ApplyCredit", creditResponse.ErrMsg, creditResponse.ErrCode, creditResponse.RespMsg);
                                else {

                                    // The output carries the new credit transaction's id, not the
                                    // original txId.
                                    outArgs.TxID = creditResponse.TxID;
                                    outArgs.DepositUid = depositUid.ToString();

                                    //now that we've successfully refunded the transaction we want to void this transaction.
                                    VoidDralanoCreditCardTransactionHistory(depositUid);

                                    // The workflow entry records both ids and the credited amount,
                                    // so the refund can be traced back to the original sale.
                                    if (LogWorkFlow) {

                                        List<string> workflowSteps = new List<string>();
                                        workflowSteps.Add($"Credit Card transaction status : {creditCardStatus}");
                                        workflowSteps.Add($"Credit Card transaction id credited : {txId.ToString()}");
                                        workflowSteps.Add(
                                            $"Credit Card transaction id : {creditResponse.TxID.ToString()}");
                                        workflowSteps.Add($"Amount credited : {creditAmount.ToString()}");
                                        workflowSteps.Add($"Dralano deposit uid : {depositUid.ToString()}");

                                        AddWorkFlowLogSectionWithSteps(
                                            "Credit card transaction has a status of SETTLED.  Transaction successfully credited with credit card clearing house.  Transaction successfully voided in Dralano.",
                                            workflowSteps);
                                    }
                                }
                            }
                        } else if (string.Compare(creditCardStatus, "OPEN", true, CultureInfo.InvariantCulture) == 0) {
                            //credit card clearing house call to do a void on the transaction
                            api_TransactionVoidResponse creditResponse =
                                CallServiceEndPoint(CreditCardServiceCall.cardClient_Transaction_Void, txId.ToString(), null, null) as
                                    api_TransactionVoidResponse;

                            // For OPEN transactions a void is requested, with the id passed as a
                            // string where the other calls pass the integer. The local record is
                            // voided only after an approved reply.
                            if (IsCreditCardServiceCallSuccessful(creditResponse) &&
                                creditResponse != null) {
                                // A declined void is recorded under the "Transaction_Void" label,
                                // and the local record is left unchanged.
                                if (creditResponse.TxApproved == false)
                                    UpdateErrorObject("Transaction_Void", creditResponse.ErrMsg, creditResponse.ErrCode, creditResponse.RespMsg);
                                else {

                                    // The output id is the one returned by the void reply.
                                    outArgs.TxID = creditResponse.TxID;
                                    outArgs.DepositUid = depositUid.ToString();

                                    //now that we've successfully voided the transaction we want to void this transaction.
                                    VoidDralanoCreditCardTransactionHistory(depositUid);

                                    // The workflow entry records the status, the returned id and
                                    // the deposit uid.
                                    if (LogWorkFlow) {

                                        List<string> workflowSteps = new List<string>();
                                        workflowSteps.Add($"Credit Card transaction status : {creditCardStatus}");
                                        workflowSteps.Add($"Credit Card transaction id : {creditResponse.TxID.ToString()}");
                                        workflowSteps.Add($"Dralano deposit uid : {depositUid.ToString()}");

                                        AddWorkFlowLogSectionWithSteps(
                                            "Credit card transaction has a status of OPEN.  Transaction successfully voided with credit card clearing house.  Transaction successfully voided in Dralano.",
                                            workflowSteps);
                                    }
                                }
                            }
                        } else if (string.Compare(creditCardStatus, "VOID", true, CultureInfo.InvariantCulture) == 0) {

                            //It already is void on the clearing house server.  Just need to void it in Dralano.
                            outArgs.TxID = txId;
                            // An already void clearing house transaction needs no service call, so
                            // the output gets the original txId and the local record is voided
                            // directly.
                            outArgs.DepositUid = depositUid.ToString();

                            //now that we've successfully voided the transaction we want to void this transaction.
                            VoidDralanoCreditCardTransactionHistory(depositUid);

                            // The workflow entry records that only the local void was needed.
                            if (LogWorkFlow) {

                                List<string> workflowSteps = new List<string>();
                                workflowSteps.Add($"Credit Card transaction status : {creditCardStatus}");
                                workflowSteps.Add($"Credit Card transaction id : {txId.ToString()}");
                                workflowSteps.Add($"Dralano deposit uid : {depositUid.ToString()}");

                                AddWorkFlowLogSectionWithSteps(
                                    "Credit card transaction has a status of VOID.  Only need to void transaction in Dralano.  Transaction successfully voided in Dralano.",
                                    workflowSteps);
                            }
                        } else {

                            // Any other status, such as LOCKED or FAILED, changes nothing. A
                            // workflow section is added even when LogWorkFlow is off, and an error
                            // with code -1 quoting the status is recorded.
                            List<string> workflowSteps = new List<string>();
                            workflowSteps.Add($"Credit Card transaction status : {creditCardStatus}");
                            workflowSteps.Add($"Credit Card transaction id : {txId.ToString()}");
                            workflowSteps.Add($"Dralano deposit uid : {depositUid.ToString()}");

                            AddWorkFlowLogSectionWithSteps(
                                "Invalid credit card transaction status returned by credit card clearing house.",
                                workflowSteps);

                            UpdateErrorObject("Transaction_Void",
                                "Invalid credit card transaction status returned by credit card clearing house.", -1, "Invalid transaction status : '" + creditCardStatus + "'");
                        }
                    }
                    else if (fullDetailResponse != null) {

                        // Reached when a detail reply came back but failed the success check or
                        // carried no Transaction. The local record is voided without any clearing
                        // house call, and the output gets the original txId. A null reply skips
                        // this branch as well, so nothing is done.
                        outArgs.TxID = txId;
                        outArgs.DepositUid = depositUid.ToString();

                        //It already is void on the clearing house server.  Just need to void it in Dralano.
                        VoidDralanoCreditCardTransactionHistory(depositUid);

                        // The workflow entry states that the clearing house no longer knows this
                        // id.
                        if (LogWorkFlow)
                        {
                            List<string> workflowSteps = new List<string>();
                            workflowSteps.Add($"Credit Card transaction id {txId.ToString()} no longer exists in Credit Card system.");
                            workflowSteps.Add($"Dralano deposit uid : {depositUid.ToString()}");

                            AddWorkFlowLogSectionWithSteps(
                                "Credit card transaction has been marked as voided in the PRM db table CreditCardTransactionHistory.",
                                workflowSteps);
                        }
                    }   
                }

                // Declines and invalid statuses recorded with UpdateErrorObject are written to the
                // database here, after the branch has finished.
                if (IsCreditCardError())
                    LogErrorToDb();
            }
                catch (Exception e) {
                    // An exception thrown after the clearing house approved a void or credit is
                    // logged here. Any local void that had not yet run stays undone.
                    LogError(e);
                    LogErrorToDb();
                }

                // The same ResponseMessage is returned for success, decline and error alike.
                return ResponseMessage;
            }

        /// <summary>
        /// Gets the transaction receipt.
        /// </summary>
        /// <param name="requestMessage">The request message.</param>
        /// <param name="idbContext">The database context.</param>
        /// <returns></returns>
        public string GetTransactionReceipt(string requestMessage, IDBContext idbContext) {
            try {

                // The requestMessage and idbContext parameters are not read; the request comes
                // from the base class's InputArguments.
                GetTransactionReceiptRequestType inArgs = (GetTransactionReceiptRequestType) InputArguments;
                GetTransactionReceiptResponseType outArgs = (GetTransactionReceiptResponseType)OutputArguments;

                // Layout 1 is always sent, whatever the request asks for.
                int reportLayoutType = 1; //fixed pages (80 chars wide) "1" as this version is used when sending/printing email

                // Merchant is the fallback, so a RecipientEnumText that is not recognised gives a
                // merchant receipt. Matching trims and ignores case, so " cust" selects the
                // customer receipt.
                int recipienType = 1; //Merchant Receipt
                if (string.Compare(inArgs.RecipientEnumText.Trim(), "MERCH", StringComparison.InvariantCultureIgnoreCase) ==
                    0) {
                    recipienType = 1; //Merchant Receipt
                }
                else if (string.Compare(inArgs.RecipientEnumText.Trim(), "CUST", StringComparison.InvariantCultureIgnoreCase) ==
                         0) {
                    recipienType = 2; //Customer Receipt.
                }
                else if (string.Compare(inArgs.RecipientEnumText.Trim(), "DUAL", StringComparison.InvariantCultureIgnoreCase) ==
                         0) {
                    recipienType = 3; //Combined Customer and Merchant receipt
                }

                //If the TxID is invalid, we still have deposit uids that are not from the Ipas.  Therefore, we must call with a valid value.
                if(inArgs.TxID <= 0)
                    inArgs.TxID = GetDralanoCreditCardTransactionHistoryTxId(new Guid(inArgs.DepositUid));

                // When the request's TxID is zero or less, it is first replaced on the request
                // object by the local lookup from DepositUid. new Guid throws FormatException for
                // a malformed uid, which the catch handles. The call then passes the id, layout
                // and recipient type in that order.
                api_ReceiptQryResponse serviceResponse =
                    CallServiceEndPoint(CreditCardServiceCall.cardClient_ReceiptGenerate, inArgs.TxID, reportLayoutType,
                        recipienType) as api_ReceiptQryResponse;


                // ReceiptHtml is set only for a successful, non-null reply; otherwise it keeps its
                // initial value.
                if (IsCreditCardServiceCallSuccessful(serviceResponse)) {
                    if (serviceResponse != null) {
                        outArgs.ReceiptHtml = serviceResponse.ReceiptHtml;
                    }
                }

                // Errors recorded by the receipt call are logged even without an exception.
                if (IsCreditCardError())
                    LogErrorToDb();
            }
                catch (Exception e) {
                    // Exceptions, including a bad DepositUid format, are logged in both ways
                    // before ResponseMessage is returned.
                    LogError(e);
                    LogErrorToDb();
                }

                return ResponseMessage;
            }

            /// <summary>
            /// Get transaction receipt (for document scan apps).
            /// </summary>
            /// <param name="requestMessage">The request message.</param>
            /// <param name="idbContext">The id context.</param>
            /// <returns></returns>
            public string GetTransactionReceipt_DS(string requestMessage, IDBContext idbContext) {
            try {

                // Uses the same request and response types as GetTransactionReceipt; only the
                // service endpoint differs.
                GetTransactionReceiptRequestType inArgs = (GetTransactionReceiptRequestType) InputArguments;
                GetTransactionReceiptResponseType outArgs = (GetTransactionReceiptResponseType) OutputArguments;

                // The layout is fixed at 1 here as well, whatever the request asks for.
                int reportLayoutType = 1; //fixed pages (80 chars wide) "1" as this version is used when sending/printing email

                // Recipient mapping matches GetTransactionReceipt: MERCH gives 1, CUST gives 2,
                // DUAL gives 3, and anything else gives 1.
                int recipienType = 1; //Merchant Receipt
                if (string.Compare(inArgs.RecipientEnumText.Trim(), "MERCH", StringComparison.InvariantCultureIgnoreCase) ==
                    0) {
                    recipienType = 1; //Merchant Receipt
                }
                else if (string.Compare(inArgs.RecipientEnumText.Trim(), "CUST", StringComparison.InvariantCultureIgnoreCase) ==
                         0) {
                    recipienType = 2; //Customer Receipt.
                }
                else if (string.Compare(inArgs.RecipientEnumText.Trim(), "DUAL", StringComparison.InvariantCultureIgnoreCase) ==
                         0) {
                    recipienType = 3; //Combined Customer and Merchant receipt
                }

                //If the TxID is invalid, we still have deposit uids that are not from the Ipas.  Therefore, we must call with a valid value.
                if (inArgs.TxID <= 0) 
                    inArgs.TxID = GetDralanoCreditCardTransactionHistoryTxId(new Guid(inArgs.DepositUid));

                // Calls the document scan receipt endpoint with the same three arguments in the
                // same order as the regular receipt.
                api_ReceiptQryResponse serviceResponse =
                    CallServiceEndPoint(CreditCardServiceCall.cardClient_ReceiptGenerate_DS, inArgs.TxID, reportLayoutType,
                        recipienType) as api_ReceiptQryResponse;

                // Here the null test comes before the success check, so the success check never
                // receives a null reply.
                if (serviceResponse != null && IsCreditCardServiceCallSuccessful(serviceResponse)) {
                    if (serviceResponse != null) {
                        outArgs.ReceiptHtml = serviceResponse.ReceiptHtml;
                    }
                }

                // Service errors from the receipt call are logged here when no exception was
                // thrown.
                if (IsCreditCardError())
                    LogErrorToDb();
            }
            catch (Exception e) {
                LogError(e);
                LogErrorToDb();
            }

            return ResponseMessage;
        }

        /// <summary>
        /// Lists the pending card payments for one account responsible party from the local pending
        /// payments view, copying each row into a response entry; no card service is called.
        /// </summary>
        public string GetPendingPayments()
        {
            try
            {

                GetPendingPaymentsRequestType inArgs = (GetPendingPaymentsRequestType)InputArguments;
                GetPendingPaymentsResponseType outArgs = (GetPendingPaymentsResponseType)OutputArguments;

                // The factory works on the base class's database context, so the read uses the
                // same connection context as the rest of this request.
                ViewPendingCreditCardPaymentsFactory factory = new ViewPendingCreditCardPaymentsFactory(DBObjectContext);

                // The uid is passed as a parameter that fills the {0} placeholder, not pasted into
                // the filter text.
                IEntityObjectList<ViewPendingCreditCardPayments> results = factory.Find("AccountResponsiblePartyUid = {0}", new object[] { inArgs.AccountResponsiblePartyUid });
                // The array and NumRecords both come from the result count, so zero rows give an
                // empty array, not null.
                outArgs.Results = new PendingPaymentResponseType[results.Count];
                outArgs.NumRecords = results.Count;
                int i = 0;

                // i follows the result order, so each row fills the next slot.
                foreach(var row1 in results) {
                    //create a new output object.
                    PendingPaymentResponseType result = new PendingPaymentResponseType();
                    result.AccountResponsiblePartyUid = row1.AccountResponsiblePartyUid.ToString();
                    result.Amount = row1.PaymentAmount;
                    // SourceOfPayment is cast to int for the response, which carries the numeric
                    // value rather than the enum.
                    result.SourceOfPayment =(int) row1.SourceOfPayment;
                    result.IsPartialApproval = row1.IsPartialApproval;
                    result.ResponseAuthorizedAmount = row1.ResponseAuthorizedAmount;
                    result.TxID = row1.TxID;
                    // The date is turned into text with the current culture's default format, so
                    // its layout depends on the server's culture settings.
                    result.TxDate = row1.TxDateTime.ToString();
                    result.PersonUid = row1.PersonUid.ToString();
                    result.ResponsiblePartyUid = row1.ResponsiblePartyUid.ToString();
                    result.FirstName = row1.FirstName;
                    result.LastName = row1.LastName;
                   
                    // The finished entry goes into the next slot, which the loop's count keeps
                    // within the array.
                    outArgs.Results[i] = result;
                    i++;
                }

                // The same error check and logging follow as in the service-backed methods.
                if (IsCreditCardError())
                    LogErrorToDb();
            }
            catch (Exception e)
            {
                LogError(e);
                LogErrorToDb();
            }

            return ResponseMessage;
        }

        /// <summary>
        /// Reports whether the local card transaction history already holds any row with the
        /// requested TxID; no card service is called.
        /// </summary>
        public string IsDuplcatePayment()
        {
            try
            {

                IsDuplicatePaymentRequestType inArgs = (IsDuplicatePaymentRequestType)InputArguments;
                IsDuplicatePaymentResponseType outArgs = (IsDuplicatePaymentResponseType)OutputArguments;

                // The lookup uses the local history business object, not the class of the same
                // name in this file.
                CreditCardTransactionHistoryFactory factory = new CreditCardTransactionHistoryFactory(DBObjectContext);

                // TxID fills the {0} placeholder as a parameter; every matching row is loaded even
                // though only the count is used.
                IEntityObjectList<cyviRix.Prm.BusinessObject.CreditCardTransactionHistory> results = factory.Find("TxID = {0}", new object[] {inArgs.TxID});
                // One or more rows gives true, and an empty result gives false, so a TxID with no
                // history row counts as not a duplicate.
                if (results.Count > 0)
                {
                    outArgs.Result = true;
                }
                else
                {
                    outArgs.Result = false;
                }


                // Card errors are checked here too, even though this method makes no service call.
                if (IsCreditCardError())
                    LogErrorToDb();
            }
            catch (Exception e)
            {
                // On an exception, Result keeps whatever value it held before, and the error is
                // logged in both ways.
                LogError(e);
                LogErrorToDb();
            }

            return ResponseMessage;
        }
    }
}
