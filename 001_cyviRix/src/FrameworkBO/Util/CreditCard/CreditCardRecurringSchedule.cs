/*
 * Runs three recurring-schedule operations against the card service: query, modify and cancel.
 * Each casts the inherited InputArguments and OutputArguments to its request and response types,
 * calls CallServiceEndPoint with an operation code and arguments, and maps returned schedule lines
 * into RecurringSchedLineResponseType entries. Each also writes to the database log when
 * IsCreditCardError reports a problem or an exception is caught. The query builds an &&-joined
 * filter string from the request and, per line, looks up the responsible party's name and, for
 * paid lines, the deposit. Only modify and cancel start a workflow log first, and all three return
 * the inherited ResponseMessage.
 */
using System;
using System.Globalization;
using System.Text;
using FrameworkBO.CardProc;
using cyviRix.Framework.Interfaces;

namespace FrameworkBO.Util.CreditCard
{
    internal class CreditCardRecurringSchedule : CreditCardBase
    {
        public CreditCardRecurringSchedule()
        {
        }

        public CreditCardRecurringSchedule(string className, string methodName, string requestMessage, IDBContext idbContext) :
            base(className, methodName, requestMessage, idbContext)
        {
        }

        /// <summary>
        /// Dates on or before 1900-01-01 count as not supplied, so default DateTime values add no
        /// date term.
        /// </summary>
        public string GetRecurringScheduleQuery()
        {
            try
            {
                GetRecurringScheduleQueryRequestType inArgs = (GetRecurringScheduleQueryRequestType)InputArguments;
                GetRecurringScheduleQueryResponseType outArgs = (GetRecurringScheduleQueryResponseType)OutputArguments;

                DateTime dateStart = inArgs.DueDateStart;
                DateTime dateEnd = inArgs.DueDateEnd;
                // A start date after a given end date narrows the range to that single start day.
                if (DateTime.Compare(dateEnd, new DateTime(1900, 1, 1)) > 0 && DateTime.Compare(dateStart, dateEnd) > 0)
                {
                    // For example, a start on the 10th with an end on the 5th becomes start and
                    // end on the 10th, which queries that one day; an unset end is left alone.
                    dateEnd = dateStart;
                }

                // With SchedID 12, ConsentID 0, Status "paid" and no dates, the filter is
                // (E=merchant)&&(G=12)&&(B=2).
                StringBuilder sbQuery = new StringBuilder();
                // All queries need to have to have the Merchant ID included.
                sbQuery.AppendFormat("(E={0})", CreditCardMerchantId);

                // Ids of zero or less are treated as absent and add no term.
                if (inArgs.SchedID > 0)
                {
                    sbQuery.AppendFormat("&&(G={0})", inArgs.SchedID.ToString());
                }
                if (inArgs.ConsentID > 0)
                {
                    sbQuery.AppendFormat("&&(A={0})", inArgs.ConsentID.ToString());
                }
                // Status is matched case-insensitively. A blank status adds no B term at all,
                // while an unrecognised one is sent as -1, the same as ALL.
                if (!string.IsNullOrWhiteSpace(inArgs.Status))
                {
                    if (string.Compare(inArgs.Status, "ALL", true, CultureInfo.InvariantCulture) == 0)
                    {
                        sbQuery.AppendFormat("&&(B=-1)");
                    }
                    else if (string.Compare(inArgs.Status, "SCHEDULED", true, CultureInfo.InvariantCulture) == 0)
                    {
                        sbQuery.AppendFormat("&&(B=1)");
                    }
                    else if (string.Compare(inArgs.Status, "PAID", true, CultureInfo.InvariantCulture) == 0)
                    {
                        sbQuery.AppendFormat("&&(B=2)");
                    }
                    else if (string.Compare(inArgs.Status, "FAILED", true, CultureInfo.InvariantCulture) == 0)
                    {
                        sbQuery.AppendFormat("&&(B=3)");
                    }
                    else if (string.Compare(inArgs.Status, "CANCELLED", true, CultureInfo.InvariantCulture) == 0)
                    {
                        sbQuery.AppendFormat("&&(B=4)");
                    }
                    else
                    {
                        // Set to ALL
                        sbQuery.AppendFormat("&&(B=-1)");
                    }
                }
                if (DateTime.Compare(dateStart, new DateTime(1900, 1, 1)) > 0)
                {
                    sbQuery.AppendFormat("&&(C>='{0}')", dateStart.ToString("MM/dd/yyyy"));
                }
                // For an end on day N the term is C before day N+1, so the whole end day is
                // included whatever the time part of dateEnd.
                if (DateTime.Compare(dateEnd, new DateTime(1900, 1, 1)) > 0)
                {
                    // Add one day so we query up to but not including the next day (as it's written in documentation).
                    sbQuery.AppendFormat("&&(C<'{0}')", dateEnd.Date.AddDays(1).ToString("MM/dd/yyyy"));
                }

                // The result is cast with as, so a response of another type arrives as null; if
                // the call still counts as successful, the null check below reports NumRecords 0.
                api_RecurringScheduleQryResponse callResponse = CallServiceEndPoint(CreditCardServiceCall.cardClient_RecurringSchedule_Query, sbQuery.ToString()) as api_RecurringScheduleQryResponse;

                if (IsCreditCardServiceCallSuccessful(callResponse))
                {
                    if (callResponse != null && callResponse.NumRecords > 0)
                    {
                        outArgs.NumRecords = callResponse.NumRecords;
                        // NumRecords sizes the array, and each Schedule line fills the next slot
                        // through i.
                        outArgs.RecurringSchedLine = new RecurringSchedLineResponseType[callResponse.NumRecords];
                        int i = 0;
                        foreach (api_RecurringSchedLine rsLine in callResponse.Schedule)
                        {
                            outArgs.RecurringSchedLine[i] = new RecurringSchedLineResponseType
                            {
                                ID = rsLine.ID,
                                ConsentID = rsLine.ConsentID,
                                MerchID = rsLine.MerchID,
                                AcctHolderID = rsLine.AcctHolderID,
                                SchedNum = rsLine.SchedNum,
                                DueOn = rsLine.DueOn,
                                PaymentNum = rsLine.PaymentNum,
                                OfTotalPayments = rsLine.OfTotalPayments,
                                PaymentAmt = rsLine.PaymentAmt,
                                Period = rsLine.Period,
                                RStatus = rsLine.RStatus,
                                TxID = rsLine.TxID,
                                Tries = rsLine.Tries,
                                LastName = rsLine.LastName,
                                AcctNo = rsLine.AcctNo,
                                RPGUID = rsLine.RPGUID
                            };
                            string sRespPartyLastName;
                            string sRespPartyFirstName;
                            // The name lookup is keyed only by the line's RPGUID, with an empty
                            // second argument.
                            GetResponsiblePartyFirstAndLastName(rsLine.RPGUID, string.Empty, out sRespPartyLastName, out sRespPartyFirstName);
                            outArgs.RecurringSchedLine[i].RespPartyLastName = sRespPartyLastName;
                            outArgs.RecurringSchedLine[i].RespPartyFirstName = sRespPartyFirstName;
                            // Only lines whose RStatus is "P", in any case, get a deposit lookup;
                            // the others report Guid.Empty as text and an empty reference, so
                            // every entry has both fields set.
                            if (outArgs.RecurringSchedLine[i].RStatus.ToUpper() == "P")
                            {
                                // Only look for it when the RStatus is paid.
                                Guid guidDepositUid;
                                string transactionReferenceNumber;
                                GetCreditCardTransactionHistoryDepositId(rsLine.MerchID, rsLine.TxID, out guidDepositUid, out transactionReferenceNumber);
                                outArgs.RecurringSchedLine[i].DepositUid = guidDepositUid.ToString();
                                outArgs.RecurringSchedLine[i].DepositReferenceNumber = transactionReferenceNumber;
                            }
                            else
                            {
                                outArgs.RecurringSchedLine[i].DepositUid = Guid.Empty.ToString();
                                outArgs.RecurringSchedLine[i].DepositReferenceNumber = string.Empty;
                            }
                            i++;
                        }
                    }
                    else
                    {
                        outArgs.NumRecords = 0;
                    }
                }

                // Runs whether or not the call succeeded, relying on the base class's error state
                // rather than on callResponse.
                if (IsCreditCardError())
                {
                    // Log error and save workflow log.
                    LogErrorToDb();
                }
            }
            catch (Exception ex)
            {
                LogError(ex);
                LogErrorToDb();
            }

            return ResponseMessage;
        }

        /// <summary>
        /// Sends SchedID, the new amount and the due date as MM/dd/yyyy text, then maps the single
        /// returned scheduled payment into a one-element array.
        /// </summary>
        public string ModifyRecurringSchedule()
        {
            try
            {
                ModifyRecurringScheduleRequestType inArgs = (ModifyRecurringScheduleRequestType)InputArguments;
                ModifyRecurringScheduleResponseType outArgs = (ModifyRecurringScheduleResponseType)OutputArguments;

                // Initialize WorkFlow Log with the user/request ID.
                InitializeWorkFlowLog(inArgs, "Modify Recurring Schedule");

                api_RecurringScheduleModifyResponse callResponse = CallServiceEndPoint(
                    CreditCardServiceCall.cardClient_RecurringSchedule_Modify,
                    inArgs.SchedID, inArgs.PaymentAmount, inArgs.DueDate.ToString("MM/dd/yyyy")) as api_RecurringScheduleModifyResponse;

                // When the call fails or returns no ScheduledPayment, NumRecords and
                // RecurringSchedLine are left as the response object already had them.
                if (IsCreditCardServiceCallSuccessful(callResponse) && callResponse != null && callResponse.ScheduledPayment != null)
                {
                    outArgs.NumRecords = 1;
                    outArgs.RecurringSchedLine = new RecurringSchedLineResponseType[1];
                    // Only the service's fields are copied; no name or deposit lookup is made for
                    // this line.
                    outArgs.RecurringSchedLine[0] = new RecurringSchedLineResponseType
                    {
                        ID = callResponse.ScheduledPayment.ID,
                        ConsentID = callResponse.ScheduledPayment.ConsentID,
                        MerchID = callResponse.ScheduledPayment.MerchID,
                        AcctHolderID = callResponse.ScheduledPayment.AcctHolderID,
                        SchedNum = callResponse.ScheduledPayment.SchedNum,
                        DueOn = callResponse.ScheduledPayment.DueOn,
                        PaymentNum = callResponse.ScheduledPayment.PaymentNum,
                        OfTotalPayments = callResponse.ScheduledPayment.OfTotalPayments,
                        PaymentAmt = callResponse.ScheduledPayment.PaymentAmt,
                        Period = callResponse.ScheduledPayment.Period,
                        RStatus = callResponse.ScheduledPayment.RStatus,
                        TxID = callResponse.ScheduledPayment.TxID,
                        Tries = callResponse.ScheduledPayment.Tries,
                        LastName = callResponse.ScheduledPayment.LastName,
                        AcctNo = callResponse.ScheduledPayment.AcctNo,
                    };
                }

                if (IsCreditCardError())
                {
                    // Log error and save workflow log.
                    LogErrorToDb();
                }
            }
            catch (Exception ex)
            {
                LogError(ex);
                LogErrorToDb();
            }

            return ResponseMessage;
        }

        /// <summary>
        /// Sends only SchedID and expects the same response type as modify, so the mapping and the
        /// empty-response rule mirror ModifyRecurringSchedule.
        /// </summary>
        public string CancelRecurringSchedule()
        {
            try
            {
                CancelRecurringScheduleRequestType inArgs = (CancelRecurringScheduleRequestType)InputArguments;
                CancelRecurringScheduleResponseType outArgs = (CancelRecurringScheduleResponseType)OutputArguments;

                // Initialize WorkFlow Log with the user/request ID.
                InitializeWorkFlowLog(inArgs, "Cancel Recurring Schedule");

                api_RecurringScheduleModifyResponse callResponse =
                    CallServiceEndPoint(CreditCardServiceCall.cardClient_RecurringSchedule_Cancel, inArgs.SchedID) as api_RecurringScheduleModifyResponse;

                if (IsCreditCardServiceCallSuccessful(callResponse) && callResponse != null && callResponse.ScheduledPayment != null)
                {
                    outArgs.NumRecords = 1;
                    outArgs.RecurringSchedLine = new RecurringSchedLineResponseType[1];
                    outArgs.RecurringSchedLine[0] = new RecurringSchedLineResponseType
                    {
                        ID = callResponse.ScheduledPayment.ID,
                        ConsentID = callResponse.ScheduledPayment.ConsentID,
                        MerchID = callResponse.ScheduledPayment.MerchID,
                        AcctHolderID = callResponse.ScheduledPayment.AcctHolderID,
                        SchedNum = callResponse.ScheduledPayment.SchedNum,
                        DueOn = callResponse.ScheduledPayment.DueOn,
                        PaymentNum = callResponse.ScheduledPayment.PaymentNum,
                        OfTotalPayments = callResponse.ScheduledPayment.OfTotalPayments,
                        PaymentAmt = callResponse.ScheduledPayment.PaymentAmt,
                        Period = callResponse.ScheduledPayment.Period,
                        RStatus = callResponse.ScheduledPayment.RStatus,
                        TxID = callResponse.ScheduledPayment.TxID,
                        Tries = callResponse.ScheduledPayment.Tries,
                        LastName = callResponse.ScheduledPayment.LastName,
                        AcctNo = callResponse.ScheduledPayment.AcctNo,
                    };
                }

                // The database log is written only when the base class reports an error; a
                // successful cancel writes none here.
                if (IsCreditCardError())
                {
                    // Log error and save workflow log.
                    LogErrorToDb();
                }
            }
            catch (Exception ex)
            {
                // An exception anywhere above, including a failed cast of the request, is logged
                // and then stored, and the method still returns ResponseMessage.
                LogError(ex);
                LogErrorToDb();
            }

            return ResponseMessage;
        }
    }
}
