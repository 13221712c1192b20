/*
 * Runs settlement operations through a card processing service endpoint and maps the replies into
 * typed responses. The operations are: creating a batch from chosen transaction ids, listing batch
 * settle logs, and listing the transactions of one batch. Each method casts InputArguments and
 * OutputArguments from CreditCardBase and sends its request through CallServiceEndPoint. It copies
 * results only when the reply is non-null and IsCreditCardServiceCallSuccessful accepts it, then
 * calls LogErrorToDb whenever IsCreditCardError reports an error. The two history methods turn
 * status and type names into integer codes and build a filter string of lettered terms joined by
 * &&. Exceptions are caught and logged, and ResponseMessage is returned in every case.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using FrameworkBO.CardProc;
using cyviRix.Prm.BusinessObject;
using cyviRix.Framework.Interfaces;

namespace FrameworkBO.Util.CreditCard
{
    /// <summary>
    /// Holds no state of its own; merchant id, endpoint calls, workflow logging and error logging
    /// come from CreditCardBase.
    /// </summary>
    internal class CreditCardSettlement : CreditCardBase
    {
        public CreditCardSettlement() : base() { }

        /// <summary>
        /// Passes its arguments unchanged to CreditCardBase, which supplies the request and
        /// response objects used by the methods below.
        /// </summary>
        public CreditCardSettlement(string className, string methodName, string requestMessage, IDBContext idbContext) : base(className, methodName, requestMessage, idbContext) { }

        /// <summary>
        /// Sends the selected transaction ids, with the merchant id, to the selective batch
        /// settlement endpoint and copies the batch result fields back into the response.
        /// </summary>
        public string CreateSettlementBatchSelective()
        {
            try
            {
                CreateSettlementBatchSelectiveRequestType inputArgs = (CreateSettlementBatchSelectiveRequestType)this.InputArguments;
                CreateSettlementBatchSelectiveResponseType outputArgs = (CreateSettlementBatchSelectiveResponseType)this.OutputArguments;

                InitializeWorkFlowLog(inputArgs, "Create settlement batch");

                // NumRecords, not the length of TransactionIDs, sets how many ids are sent. Extra
                // entries are ignored, and a count larger than the array throws an exception that
                // the catch below logs.
                int itemCount = inputArgs.NumRecords;
                int[] txIds = new int[itemCount];

                for (int i = 0; i < itemCount; i++)
                {
                    txIds[i] = inputArgs.TransactionIDs[i].ID;
                }

                // The as cast gives null when the endpoint returns another type, and the null
                // check below then handles that like a failed call.
                api_SettlementResponse responseRecord =
                    CallServiceEndPoint(
                            CreditCardServiceCall.cardClient_Settlement_ExecuteBatch_Selective,
                            txIds, CreditCardMerchantId, null) as api_SettlementResponse;

                // On a null or unsuccessful reply, none of the batch fields of outputArgs are set.
                if (responseRecord != null && IsCreditCardServiceCallSuccessful(responseRecord))
                {
                    outputArgs.BatchOpen = responseRecord.BatchResult.BatchOpen;
                    outputArgs.BatchClose = responseRecord.BatchResult.BatchClose;
                    outputArgs.BatchTransCount = responseRecord.BatchResult.BatchTransCount;
                    outputArgs.BatchNetAmount = responseRecord.BatchResult.BatchNetAmount;
                    outputArgs.Code = responseRecord.BatchResult.Code;
                    outputArgs.ResultText = responseRecord.BatchResult.ResultText;
                    outputArgs.BatchNum = responseRecord.BatchResult.BatchNum;
                    outputArgs.TxLock = responseRecord.BatchResult.TxLock;
                    outputArgs.BatchLogID = responseRecord.BatchResult.BatchLogID;
                    outputArgs.RemainingUnsettled = responseRecord.BatchResult.RemainingUnsettled;
                }

                // Runs whether or not the reply succeeded, so errors reported without an exception
                // still reach LogErrorToDb.
                if (IsCreditCardError())
                {
                    LogErrorToDb();
                }
            }
            catch (Exception ex)
            {
                LogError(ex);
                LogErrorToDb();
            }

            return this.ResponseMessage;
        }

        /// <summary>
        /// Lists batch settle logs for this merchant, filtered by a status name and an optional
        /// range of creation dates.
        /// </summary>
        public string GetSettlementHistory()
        {
            try
            {
                GetSettlementHistoryRequestType inputArgs = (GetSettlementHistoryRequestType)this.InputArguments;
                GetSettlementHistoryResponseType outputArgs = (GetSettlementHistoryResponseType)this.OutputArguments;

                string batchSettleStatusName = inputArgs.BatchSettleStatusName;

                DateTime createdOnBegin = DateTime.Now;
                // As with the begin date, a read that throws leaves DateTime.Now as the bound.
                try { createdOnBegin = inputArgs.CreatedOnBegin; } catch { }

                DateTime createdOnEnd = DateTime.Now;
                try { createdOnEnd = inputArgs.CreatedOnEnd; } catch { }

                // Check values of createdOnBegin and createdOnEnd.
                if (DateTime.Compare(createdOnEnd, new DateTime(1900, 1, 1)) > 0 && DateTime.Compare(createdOnBegin, createdOnEnd) > 0)
                    createdOnEnd = createdOnBegin;

                // ALL and any unrecognised name both give -1, while FAILED and APPROVED map to
                // their BatchSettleStatus values. The match ignores case and surrounding spaces,
                // so " approved " counts as APPROVED.
                int batchSettleStatus = -1;
                if (string.Compare(batchSettleStatusName.Trim(), "ALL", StringComparison.InvariantCultureIgnoreCase) == 0)
                    batchSettleStatus = -1;
                else if (string.Compare(batchSettleStatusName.Trim(), "FAILED", StringComparison.InvariantCultureIgnoreCase) == 0)
                    batchSettleStatus = (int)cyviRix.Prm.BusinessObject.CreditCardBatchSettleLogBase.BatchSettleStatus.Failed;
                else if (string.Compare(batchSettleStatusName.Trim(), "APPROVED", StringComparison.InvariantCultureIgnoreCase) == 0)
                    batchSettleStatus = (int)cyviRix.Prm.BusinessObject.CreditCardBatchSettleLogBase.BatchSettleStatus.Approved;

                StringBuilder execQueryString = new StringBuilder();

                // Term A carries the merchant id and term B the status code, so merchant 42 with
                // ALL starts the string as "(A=42)&&(B=-1)". Dates at or before the start of 1900
                // count as unset and add no C term.
                execQueryString.AppendFormat("(A={0})&&(B={1})", this.CreditCardMerchantId, batchSettleStatus.ToString());
                // (C>'12/11/2023')&&(C<'12/12/2023')
                if (DateTime.Compare(createdOnBegin, new DateTime(1900, 1, 1)) > 0)
                    execQueryString.AppendFormat("&&(C>'{0}')", createdOnBegin.ToString("MM/dd/yyyy"));

                // An end of 14:30 on the 5th becomes midnight of the 6th through Date and
                // AddDays(1), so the strict C< term keeps everything created on the 5th. On the
                // last day of a month, AddDays rolls over into the next month.
                if (DateTime.Compare(createdOnEnd, new DateTime(1900, 1, 1)) > 0)
                    // Add 1 day to the createdOnEnd in order to include the down to the last hour second and millisecond of the day
                    execQueryString.AppendFormat("&&(C<'{0}')", createdOnEnd.Date.AddDays(1).ToString("MM/dd/yyyy"));

                // The filter string is the only query input; merchant, status and dates all travel
                // inside it.
                api_BatchLogQueryResponse responseRecord =
                    CallServiceEndPoint(CreditCardServiceCall.cardClient_Batch_Log_Query, execQueryString.ToString(), null, null) as api_BatchLogQueryResponse;

                if (responseRecord != null &&
                    IsCreditCardServiceCallSuccessful(responseRecord) )
                {
                    // The reply's NumRecords sizes the output array, and BatchLogs is written into
                    // it by position, so that count and the list length must agree.
                    outputArgs.NumRecords = responseRecord.NumRecords;
                    outputArgs.BatchSettleLog = new BatchSettleLogResponseType[responseRecord.NumRecords];
                    if (responseRecord.NumRecords > 0)
                    {
                        int itemCount = 0;
                        foreach (var batchLog in responseRecord.BatchLogs)
                        {
                            // The text fields TxLOCK, CreatedBy, SettleResp and Code are trimmed
                            // of surrounding spaces before they are returned.
                            outputArgs.BatchSettleLog[itemCount] = new BatchSettleLogResponseType
                            {
                                ID = batchLog.ID,
                                BatchNO = batchLog.BatchNO,
                                BatchAmt = batchLog.BatchAmt,
                                BatchRecs = batchLog.BatchRecs,
                                TxLOCK = batchLog.TxLOCK.Trim(),
                                CreatedOn = batchLog.CreatedOn,
                                FinishedOn = batchLog.FinishedOn,
                                CreatedBy = batchLog.CreatedBy.Trim(),
                                MerchID = batchLog.MerchID,
                                SettleResp = batchLog.SettleResp.Trim(),
                                Code = batchLog.Code.Trim(),
                                BatchOpen = batchLog.BatchOpen,
                                BatchClose = batchLog.BatchClose,
                                Released = batchLog.Released
                            };
                            itemCount++;
                        }
                    }
                }

                // Runs after both successful and failed replies, logging any reported error that
                // raised no exception.
                if (IsCreditCardError())
                {
                    LogErrorToDb();
                }
            }
            catch (Exception ex)
            {
                LogError(ex);
                LogErrorToDb();
            }

            return this.ResponseMessage;
        }

        /// <summary>
        /// Lists the transactions of one batch log for this merchant, filtered by status and type
        /// names. Each row gets a card name, responsible party names and deposit data added.
        /// </summary>
        public string GetSettlementHistoryDetail()
        {
            try
            {
                GetSettlementHistoryDetailRequestType inputArgs = (GetSettlementHistoryDetailRequestType)this.InputArguments;
                GetSettlementHistoryDetailResponseType outputArgs = (GetSettlementHistoryDetailResponseType)this.OutputArguments;

                int batchLogID = inputArgs.BatchLogID;
                string txStatusName = inputArgs.TxStatusName;
                string txTypeName = inputArgs.TxTypeName;

                // Follows the same rule as the batch status: ALL and any unrecognised name give
                // -1, and the match ignores case and surrounding spaces.
                int txStatus = -1;
                if (string.Compare(txStatusName.Trim(), "ALL", StringComparison.InvariantCultureIgnoreCase) == 0)
                    txStatus = -1;
                else if (string.Compare(txStatusName.Trim(), "OPEN", StringComparison.InvariantCultureIgnoreCase) == 0)
                    txStatus = (int)cyviRix.Prm.BusinessObject.CreditCardTransactionHistoryBase.TransactionStatus.Open;
                else if (string.Compare(txStatusName.Trim(), "SETTLED", StringComparison.InvariantCultureIgnoreCase) == 0)
                    txStatus = (int)cyviRix.Prm.BusinessObject.CreditCardTransactionHistoryBase.TransactionStatus.Settled;
                else if (string.Compare(txStatusName.Trim(), "FAILED", StringComparison.InvariantCultureIgnoreCase) == 0)
                    txStatus = (int)cyviRix.Prm.BusinessObject.CreditCardTransactionHistoryBase.TransactionStatus.Failed;
                else if (string.Compare(txStatusName.Trim(), "LOCKED", StringComparison.InvariantCultureIgnoreCase) == 0)
                    txStatus = (int)cyviRix.Prm.BusinessObject.CreditCardTransactionHistoryBase.TransactionStatus.Locked;
                else if (string.Compare(txStatusName.Trim(), "VOID", StringComparison.InvariantCultureIgnoreCase) == 0)
                    txStatus = (int)cyviRix.Prm.BusinessObject.CreditCardTransactionHistoryBase.TransactionStatus.Void;

                // Only the exact CC-prefixed names match, ignoring case, so "ccsale" maps to
                // CcSale but "SALE" falls through to -1, the same as ALL.
                int txType = -1;
                if (string.Compare(txTypeName.Trim(), "ALL", StringComparison.InvariantCultureIgnoreCase) == 0)
                    txType = -1;
                else if (string.Compare(txTypeName.Trim(), "CCAUTHONLY", StringComparison.InvariantCultureIgnoreCase) == 0)
                    txType = (int)cyviRix.Prm.BusinessObject.CreditCardTransactionHistoryBase.TransactionType.CcAuthOnly;
                else if (string.Compare(txTypeName.Trim(), "CCSALE", StringComparison.InvariantCultureIgnoreCase) == 0)
                    txType = (int)cyviRix.Prm.BusinessObject.CreditCardTransactionHistoryBase.TransactionType.CcSale;
                else if (string.Compare(txTypeName.Trim(), "CCFORCE", StringComparison.InvariantCultureIgnoreCase) == 0)
                    txType = (int)cyviRix.Prm.BusinessObject.CreditCardTransactionHistoryBase.TransactionType.CcForce;
                else if (string.Compare(txTypeName.Trim(), "CCVOICE", StringComparison.InvariantCultureIgnoreCase) == 0)
                    txType = (int)cyviRix.Prm.BusinessObject.CreditCardTransactionHistoryBase.TransactionType.CcVoice;
                else if (string.Compare(txTypeName.Trim(), "CCADJUST", StringComparison.InvariantCultureIgnoreCase) == 0)
                    txType = (int)cyviRix.Prm.BusinessObject.CreditCardTransactionHistoryBase.TransactionType.CcAdjust;
                else if (string.Compare(txTypeName.Trim(), "CCCREDIT", StringComparison.InvariantCultureIgnoreCase) == 0)
                    txType = (int)cyviRix.Prm.BusinessObject.CreditCardTransactionHistoryBase.TransactionType.CcCredit;

                StringBuilder execQueryString = new StringBuilder();
                // Terms A, B, F and K carry the merchant id, status, batch log id and type, in
                // that order. For example, merchant 42, ALL, batch 7 and ALL give
                // "(A=42)&&(B=-1)&&(F=7)&&(K=-1)".
                execQueryString.AppendFormat("(A={0})&&(B={1})&&(F={2})&&(K={3})",
                    this.CreditCardMerchantId, txStatus.ToString(), batchLogID.ToString(), txType.ToString());

                // Records the exact filter string that is sent next, but only when LogWorkFlow is
                // set.
                if (LogWorkFlow)
                {
                    List<string> steps = new List<string>();
                    steps.Add(string.Format("Transaction Query : {0}", execQueryString.ToString()));
                    AddWorkFlowLogSectionWithSteps("Credit Card Query", steps);
                }

                api_TransactionQryResponse responseRecord =
                        CallServiceEndPoint(CreditCardServiceCall.cardClient_Transaction_Query, execQueryString.ToString(), null, null) as api_TransactionQryResponse;

                if (responseRecord != null && IsCreditCardServiceCallSuccessful(responseRecord))
                {
                    // A successful reply with no records sets NumRecords to 0 and leaves
                    // TransactionLog unassigned. An unsuccessful reply leaves NumRecords
                    // untouched.
                    if (responseRecord.NumRecords > 0)
                    {
                        outputArgs.NumRecords = responseRecord.NumRecords;
                        outputArgs.TransactionLog = new TransactionLogResponseType[responseRecord.NumRecords];
                        string cardName = string.Empty;
                        int itemCount = 0;
                        // The set drops repeated ids, so each transaction id is passed only once
                        // to the deposit update after the loop.
                        HashSet<string> transactionIds = new HashSet<string>();

                        // Transactions did not have holders.  Need to query the related responsible party record
                        foreach (var tx in responseRecord.Transactions)
                        {
                            // cardName is reassigned on every pass, so a blank CARD_TYPE gives an
                            // empty name rather than the previous row's.
                            cardName = !string.IsNullOrWhiteSpace(tx.CARD_TYPE) ? DetermineCardNameByCardType(tx.CARD_TYPE) : string.Empty;

                            // Responsible party names and deposit fields start empty or false, and
                            // the payment source starts as Undetermined in numeric string form.
                            // The steps below fill in the names and pass the array on for deposit
                            // data.
                            outputArgs.TransactionLog[itemCount] = new TransactionLogResponseType
                            {
                                ID = tx.ID,
                                SEQ_NO = tx.SEQ_NO,
                                RESP_PARTY_LAST_NAME = string.Empty,
                                RESP_PARTY_FIRST_NAME = string.Empty,
                                ACCT_LAST_NAME = tx.ACCT_LAST_NAME,
                                ACCT_FIRST_NAME = tx.ACCT_FIRST_NAME,
                                ACCT_NO = tx.ACCT_NO,
                                EXP_DATE = tx.EXP_DATE,
                                AMOUNT = tx.AMOUNT,
                                TXN_DATE = tx.TXN_DATE,
                                TXN_TIME = tx.TXN_TIME,
                                TXN_DATETIME = tx.TXN_DATETIME,
                                TXN_CODE = tx.TXN_CODE,
                                BatchNO = tx.BatchNO,
                                BatchStatus = tx.BatchStatus,
                                BatchLogID = tx.BatchLogID,
                                CARD_TYPE = tx.CARD_TYPE,
                                CARD_NAME = cardName,
                                CardPresent = tx.CardPresent,
                                SALE_TAX = tx.SALE_TAX,
                                SURCHARGE = tx.SURCHARGE,
                                CASHBACK = tx.CASHBACK,
                                TxSTATUS = tx.TxSTATUS,
                                TxLOCK = tx.TxLOCK,
                                REF_ID = tx.REF_ID,
                                RP_UID = tx.RPGUID,
                                RefTxID = tx.RefTxID,
                                MerchID = tx.MerchID,
                                SERVER = tx.SERVER,
                                TIP = tx.TIP,
                                CreatedOn = tx.CreatedOn,
                                LastChangedOn = tx.LastChangedOn,
                                LAST_CHANGED_BY = tx.LAST_CHANGED_BY,
                                Origin = tx.Origin,
                                UserID = tx.UserID,
                                IsLocked = tx.IsLocked,
                                PAYMENT_TYPE = tx.PAYMENT_TYPE,
                                TxType = tx.TxType,
                                ConsentID = tx.ConsentID,
                                PreAuthID = tx.PreAuthID,
                                AcctHolderID = tx.AcctHolderID,
                                EndCustID = tx.EndCustID,
                                Flags = tx.Flags,
                                AVSr = tx.AVSr,
                                CVVr = tx.CVVr,
                                PrepaidBalance = tx.PrepaidBalance,
                                PartialAuthApproved = tx.PartialAuthApproved,
                                HAuthorizedAmount = tx.HAuthorizedAmount,
                                IsPartialApproval = tx.IsPartialApproval,
                                DEPOSIT_REFERENCE_NUMBER = string.Empty,
                                DEPOSIT_UID = string.Empty,
                                DEPOSIT_VOID = false,
                                CCTH_ISVOID = false,
                                CCTH_APP_SUBMITTING_PAYMENT = Convert.ToInt32(cyviRix.Prm.BusinessObject.CreditCardTransactionHistoryBase.SourceOfPayments.Undetermined).ToString()
                            };
                            transactionIds.Add(tx.ID.ToString());

                            // Update Responsible Party with data from the CreditCardTransactionHistory (CCTH) table
                            string firstName = string.Empty, lastName = string.Empty;
                            // The out values come back last name first, following the parameter
                            // order. Swapping them would put first names into the last name field.
                            GetResponsiblePartyFirstAndLastName(tx.RPGUID, tx.REF_ID,
                                out lastName, out firstName);
                            outputArgs.TransactionLog[itemCount].RESP_PARTY_LAST_NAME = lastName;
                            outputArgs.TransactionLog[itemCount].RESP_PARTY_FIRST_NAME = firstName;

                            itemCount++;
                        }
                        // Called once after the loop with the whole array and the distinct id
                        // list, not once per row.
                        UpdateCreditCardTransactionHistoryWithDeposits(outputArgs.TransactionLog, transactionIds.ToList());
                    }
                    else
                    {
                        outputArgs.NumRecords = 0;
                    }
                }
                
                // Runs whether the reply succeeded or not, so a reported error still reaches
                // LogErrorToDb.
                if (IsCreditCardError())
                {
                    LogErrorToDb();
                }
            }
            catch (Exception ex)
            {
                // Logs exceptions from any step, including the name lookups and the deposit
                // update.
                LogError(ex);
                LogErrorToDb();
            }

            // Returned in every case, including after a caught exception.
            return this.ResponseMessage;
        }
    }
}
