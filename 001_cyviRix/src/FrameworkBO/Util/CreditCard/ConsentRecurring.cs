/*
 * Wraps the card processor's recurring-consent operations: a filtered query, a full-detail lookup,
 * cancel, modify and receipt generation. Each public method follows the same path. It casts
 * InputArguments and OutputArguments from CreditCardBase to the operation's request and response
 * types and makes one CallServiceEndPoint call chosen by a CreditCardServiceCall value. It copies
 * reply fields into the response object only when the reply is non-null and
 * IsCreditCardServiceCallSuccessful accepts it, then logs to the database when IsCreditCardError
 * reports an error. Exceptions are caught, logged with LogError and LogErrorToDb, and never
 * rethrown, so callers always get the base class's ResponseMessage string.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Runtime.Serialization.Formatters;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Text;

using FrameworkBO.CardProc;
using FrameworkBO.PledgeRegistration;
using FrameworkBO.Util;

using cyviRix.Prm.BusinessObject;
using cyviRix.Framework.Interfaces;
using cyviRix.Framework;

namespace FrameworkBO.Util.CreditCard
{
    /// <summary>
    /// Recurring-consent operations built on CreditCardBase. The base class supplies the request
    /// and response objects, the service call, the merchant ID and the error logging used here.
    /// </summary>
    internal class ConsentRecurring : CreditCardBase
    {
        /// <summary>
        /// Parameterless form; leaves all setup to the base class's parameterless constructor.
        /// </summary>
        public ConsentRecurring()
            : base()
        {

        }

        /// <summary>
        /// Passes the class name, method name, raw request message and database context straight to
        /// the base. The public methods then rely on the base for InputArguments and
        /// OutputArguments.
        /// </summary>
        public ConsentRecurring(string className, string methodName, string requestMessage, IDBContext idbContext)
            : base(className, methodName, requestMessage, idbContext)
        {

        }

        /// <summary>
        /// Builds a text filter from the optional request fields and sends it to the consent query
        /// endpoint. Every returned consent is copied into Response.ConsentRecurring, along with
        /// the responsible party's names.
        /// </summary>
        public string GetConsentRecurringQuery()
        {
            try
            {
                // These casts throw InvalidCastException if the base holds a different request or
                // response type, and control then goes to the outer catch.
                GetConsentRecurringQueryRequestType Request = (GetConsentRecurringQueryRequestType)this.InputArguments;
                GetConsentRecurringQueryResponseType Response = (GetConsentRecurringQueryResponseType)this.OutputArguments;

                // Start, end and created dates default to the current time. If reading a request
                // date throws, the default is kept, and that date's filter clause is still added
                // with today's value.
                DateTime dtStartDate = DateTime.Now;
                try
                {
                    dtStartDate = Request.StartDate;
                }
                catch { }

                // When the end date is past the 1900-01-01 sentinel but earlier than the start,
                // the next statement raises it to the start so the range is never inverted. For
                // example, a start on day 10 and an end on day 5 both end up on day 10.
                DateTime dtEndDate = DateTime.Now;
                try
                {
                    dtEndDate = Request.EndDate;
                }
                catch { }

                //for query purpose...we'd want to make the end date by the 11:59 on that day.
                if (DateTime.Compare(dtEndDate, new DateTime(1900, 1, 1)) > 0 && DateTime.Compare(dtStartDate, dtEndDate) > 0)
                    dtEndDate = dtStartDate;

                // CreatedOn adds its own lower bound, the E clause, independent of the start and
                // end range.
                DateTime dtCreatedDate = DateTime.Now;
                try
                {
                    dtCreatedDate = Request.CreatedOn;
                }
                catch { }

                // Text fields that are null, empty or whitespace are left out of the filter, and
                // the consent ID only counts when it is above zero.
                string strAccountHolderLastName = Request.AccountHolderLastName;
                string strAccountHolderFirstName = Request.AccountHolderFirstName;
                string strCustomerReferenceID = Request.CustomerReferenceID;
                string strRPGUID = Request.RPGUID;
                int intConsentID = Request.ConsentID;

                // The filter always begins with the merchant clause, and each active condition is
                // appended with a && prefix. With merchant M, RPGUID g and last name ab'c, it
                // reads (A=M)&&(J='g')&&(D LIKE 'ab''c%'). The keys A, B, C and so on are kept
                // exactly as written, and names match by prefix through LIKE with a trailing %.
                StringBuilder CardProcQuery = new StringBuilder();
                CardProcQuery.AppendFormat("(A={0})", CreditCardMerchantId);
                if (!string.IsNullOrWhiteSpace(strRPGUID))
                    CardProcQuery.AppendFormat("&&(J='{0}')", EscapeFilterLiteral(strRPGUID));
                // Each date is compared with the 1900-01-01 sentinel, so a default or minimum
                // DateTime skips its clause. Only the date part is sent, in MM/dd/yyyy format.
                if (DateTime.Compare(dtStartDate, new DateTime(1900, 1, 1)) > 0)
                    CardProcQuery.AppendFormat("&&(B>'{0}')", dtStartDate.ToString("MM/dd/yyyy"));
                // The end bound is exclusive at midnight after the end day. An end of day 15 at
                // 14:30 becomes C<'...16...', so records later on day 15 still match.
                if (DateTime.Compare(dtEndDate, new DateTime(1900, 1, 1)) > 0)
                    CardProcQuery.AppendFormat("&&(C<'{0}')", dtEndDate.Date.AddDays(1).ToString("MM/dd/yyyy"));
                if (DateTime.Compare(dtCreatedDate, new DateTime(1900, 1, 1)) > 0)
                    CardProcQuery.AppendFormat("&&(E>'{0}')", dtCreatedDate.ToString("MM/dd/yyyy"));
                if (!string.IsNullOrWhiteSpace(strAccountHolderLastName))
                    CardProcQuery.AppendFormat("&&(D LIKE '{0}%')", EscapeFilterLiteral(strAccountHolderLastName));
                if (!string.IsNullOrWhiteSpace(strAccountHolderFirstName))
                    CardProcQuery.AppendFormat("&&(K LIKE '{0}%')", EscapeFilterLiteral(strAccountHolderFirstName));
                if (!string.IsNullOrWhiteSpace(strCustomerReferenceID))
                    CardProcQuery.AppendFormat("&&(F='{0}')", EscapeFilterLiteral(strCustomerReferenceID));
                // The consent ID is numeric, so it goes inside the quotes without escaping.
                if (intConsentID > 0)
                    CardProcQuery.AppendFormat("&&(Z='{0}')", intConsentID.ToString());

                // The as-cast yields null when the endpoint returns another type, and the next
                // check treats that like a failed call: the response is left unset.
                api_ConsentRecurringQryResponse CRQResp = this.CallServiceEndPoint(CreditCardServiceCall.cardClient_ConsentRecurring_Query,
                    CardProcQuery.ToString(), null, null) as api_ConsentRecurringQryResponse;

                if (CRQResp != null && this.IsCreditCardServiceCallSuccessful(CRQResp))
                {
                    // The array is sized from NumRecords and filled in the order of Consents, with
                    // intRecCount as the slot index. With zero records, NumRecords is set to 0 and
                    // ConsentRecurring is left as it was.
                    if (CRQResp.NumRecords > 0)
                    {
                        Response.NumRecords = CRQResp.NumRecords;
                        Response.ConsentRecurring = new ConsentRecurringResponseType[CRQResp.NumRecords];
                        int intRecCount = 0;
                        foreach (api_ConsentRecurring crc in CRQResp.Consents)
                        {
                            Response.ConsentRecurring[intRecCount] = new ConsentRecurringResponseType()
                            {
                                AcctHolderFirstName = crc.AcctHolderFirstName,
                                AcctHolderID = crc.AcctHolderID,
                                AcctHolderLastName = crc.AcctHolderLastName,
                                AcctNo = crc.AcctNo,
                                AuthTxID = crc.AuthTxID,
                                CreatedBy = crc.CreatedBy,
                                CreatedOn = crc.CreatedOn,
                                CustID = crc.CustID,
                                CustRefID = crc.CustRefID,
                                EndDate = crc.EndDate,
                                ID = crc.ID,
                                IsEnabled = crc.IsEnabled,
                                MerchID = crc.MerchID,
                                ModifiedBy = crc.ModifiedBy,
                                ModifiedOn = crc.ModifiedOn,
                                RAmtPaidSoFar = crc.RAmtPaidSoFar,
                                RLastPaymentAmt = crc.RLastPaymentAmt,
                                RNumPayments = crc.RNumPayments,
                                RPaymentAmt = crc.RPaymentAmt,
                                RPeriod = crc.RPeriod,
                                RPGUID = crc.RPGUID,
                                RTotalAmt = crc.RTotalAmt,
                                ServiceDescrip = crc.ServiceDescrip,
                                StartDate = crc.StartDate,
                            };
                            string strRespLastName;
                            string strRespFirstName;
                            // Each consent gets its own lookup, keyed by RPGUID and CustRefID, for
                            // the responsible party's last and first names. These names are not
                            // part of the service reply.
                            GetResponsiblePartyFirstAndLastName(crc.RPGUID,crc.CustRefID, out strRespLastName, out strRespFirstName);
                            Response.ConsentRecurring[intRecCount].RespPartyLastName = strRespLastName;
                            Response.ConsentRecurring[intRecCount].RespPartyFirstName = strRespFirstName;
                                
                            intRecCount++;
                        }
                    }
                    else
                        Response.NumRecords = 0;
                }

                // This check runs whether the call succeeded or not, so an error recorded by the
                // base class is written to the database here.
                if (this.IsCreditCardError())
                    this.LogErrorToDb();
            }
            catch (Exception Ex)
            {
                this.LogError(Ex);
                this.LogErrorToDb();
            }

            return this.ResponseMessage;
        }

        /// <summary>
        /// Doubles each single quote so a value cannot close its quoted literal in the filter; ab'c
        /// becomes ab''c. A null value would throw, but every caller checks IsNullOrWhiteSpace
        /// first.
        /// </summary>
        private static string EscapeFilterLiteral(string value)
        {
            return value.Replace("'", "''");
        }

        /// <summary>
        /// Fetches one consent by ID and fills up to three independent parts of the response: the
        /// consent, its account holder and its end customer. Each part is mapped only when the
        /// reply carries it, so a missing part leaves that response property unset.
        /// </summary>
        public string GetConsentRecurringFullDetail()
        {
            try
            {
                GetConsentRecurringFullDetailRequestType Request = (GetConsentRecurringFullDetailRequestType)this.InputArguments;
                GetConsentRecurringFullDetailResponseType Response = (GetConsentRecurringFullDetailResponseType)this.OutputArguments;

                int intConsentID = Request.ConsentID;
                api_ConsentRecurringFullDetailResponse CRFDResp = this.CallServiceEndPoint(CreditCardServiceCall.cardClient_ConsentRecurring_FullDetail,
                    intConsentID, null, null) as api_ConsentRecurringFullDetailResponse;

                if (CRFDResp != null && this.IsCreditCardServiceCallSuccessful(CRFDResp))
                {
                    if (CRFDResp.ConsentRecurring != null)
                    {
                        Response.ConsentRecurring = new ConsentRecurringResponseType()
                        {
                            AcctHolderFirstName = CRFDResp.ConsentRecurring.AcctHolderFirstName,
                            AcctHolderID = CRFDResp.ConsentRecurring.AcctHolderID,
                            AcctHolderLastName = CRFDResp.ConsentRecurring.AcctHolderLastName,
                            AcctNo = CRFDResp.ConsentRecurring.AcctNo,
                            AuthTxID = CRFDResp.ConsentRecurring.AuthTxID,
                            CreatedBy = CRFDResp.ConsentRecurring.CreatedBy,
                            CreatedOn = CRFDResp.ConsentRecurring.CreatedOn,
                            CustID = CRFDResp.ConsentRecurring.CustID,
                            CustRefID = CRFDResp.ConsentRecurring.CustRefID,
                            EndDate = CRFDResp.ConsentRecurring.EndDate,
                            ID = CRFDResp.ConsentRecurring.ID,
                            IsEnabled = CRFDResp.ConsentRecurring.IsEnabled,
                            MerchID = CRFDResp.ConsentRecurring.MerchID,
                            ModifiedBy = CRFDResp.ConsentRecurring.ModifiedBy,
                            ModifiedOn = CRFDResp.ConsentRecurring.ModifiedOn,
                            RAmtPaidSoFar = CRFDResp.ConsentRecurring.RAmtPaidSoFar,
                            RLastPaymentAmt = CRFDResp.ConsentRecurring.RLastPaymentAmt,
                            RNumPayments = CRFDResp.ConsentRecurring.RNumPayments,
                            RPaymentAmt = CRFDResp.ConsentRecurring.RPaymentAmt,
                            RPeriod = CRFDResp.ConsentRecurring.RPeriod,
                            RPGUID = CRFDResp.ConsentRecurring.RPGUID,
                            RTotalAmt = CRFDResp.ConsentRecurring.RTotalAmt,
                            ServiceDescrip = CRFDResp.ConsentRecurring.ServiceDescrip,
                            StartDate = CRFDResp.ConsentRecurring.StartDate,
                        };
                        string strRespLastName;
                        string strRespFirstName;
                        // As in the query, the responsible party's names come from a lookup keyed
                        // by RPGUID and CustRefID rather than from the reply.
                        GetResponsiblePartyFirstAndLastName(CRFDResp.ConsentRecurring.RPGUID, CRFDResp.ConsentRecurring.CustRefID, out strRespLastName, out strRespFirstName);
                        Response.ConsentRecurring.RespPartyLastName = strRespLastName;
                        Response.ConsentRecurring.RespPartyFirstName = strRespFirstName;
                    }

                    if (CRFDResp.AccounttHolder != null)
                    {
                        Response.AccountHolder = new AccountHolderDetailResponseType()
                        {
                            AccountNum = CRFDResp.AccounttHolder.AccountNum,
                            AcctMask = CRFDResp.AccounttHolder.AcctMask,
                            Address1 = CRFDResp.AccounttHolder.Address1,
                            Address2 = CRFDResp.AccounttHolder.Address2,
                            CardType = CRFDResp.AccounttHolder.CardType,
                            City = CRFDResp.AccounttHolder.City,
                            Company = CRFDResp.AccounttHolder.Company,
                            CreatedOn = CRFDResp.AccounttHolder.CreatedOn,
                            Email = CRFDResp.AccounttHolder.Email,
                            ExpDate = CRFDResp.AccounttHolder.ExpDate,
                            FirstName = CRFDResp.AccounttHolder.Firstname,
                            ID = CRFDResp.AccounttHolder.ID,
                            LastChanged = CRFDResp.AccounttHolder.LastChanged,
                            LastName = CRFDResp.AccounttHolder.LastName,
                            MerchID = CRFDResp.AccounttHolder.MerchID,
                            Phone = CRFDResp.AccounttHolder.Phone,
                            State = CRFDResp.AccounttHolder.State,
                            Zip = CRFDResp.AccounttHolder.Zip,
                        };
                        Guid guidCardUID = Guid.Empty;
                        string strCardName = string.Empty;
                        // The processor's CardType is translated into a Dralano payment type UID
                        // and name. The UID is stored as a string in the standard hyphenated
                        // 36-character form.
                        GetDralanoPaymentTypeNameAndUid(CRFDResp.AccounttHolder.CardType,out guidCardUID, out strCardName);
                        Response.AccountHolder.CardNameDralano = strCardName;
                        Response.AccountHolder.PaymentTypeUid = guidCardUID.ToString();
                    }

                    if (CRFDResp.EndCustomer != null)
                    {
                        // End-customer fields are copied one for one, with no extra lookup as the
                        // other two parts have.
                        Response.EndCustomer = new CustomerDetailResponseType()
                        {
                            Address1 = CRFDResp.EndCustomer.Address1,
                            Address2 = CRFDResp.EndCustomer.Address2,
                            City = CRFDResp.EndCustomer.City,
                            ClientRefID = CRFDResp.EndCustomer.ClientRefID,
                            Company = CRFDResp.EndCustomer.Company,
                            CreatedOn = CRFDResp.EndCustomer.CreatedOn,
                            Email = CRFDResp.EndCustomer.Email,
                            FirstName = CRFDResp.EndCustomer.Firstname,
                            ID = CRFDResp.EndCustomer.ID,
                            LastChanged = CRFDResp.EndCustomer.LastChanged,
                            LastName = CRFDResp.EndCustomer.LastName,
                            MerchID = CRFDResp.EndCustomer.MerchID,
                            Phone = CRFDResp.EndCustomer.Phone,
                            Service = CRFDResp.EndCustomer.Service,
                            State = CRFDResp.EndCustomer.State,
                            Zip = CRFDResp.EndCustomer.Zip,
                        };
                    }
                }
                if (this.IsCreditCardError())
                    this.LogErrorToDb();
            }
            catch (Exception Ex)
            {
                this.LogError(Ex);
                this.LogErrorToDb();
            }
            return this.ResponseMessage;
        }

        /// <summary>
        /// Cancels one consent by ID. The workflow log entry is opened with the request and the
        /// label shown before anything is sent to the service.
        /// </summary>
        public string CancelConsentRecurring()
        {
            try
            {
                CancelConsentRecurringRequestType Request = (CancelConsentRecurringRequestType)this.InputArguments;
                CancelConsentRecurringResponseType Response = (CancelConsentRecurringResponseType)this.OutputArguments;

                this.InitializeWorkFlowLog(Request, "Cancel Recurring Consent");

                int intConsentID = Request.ConsentID;
                api_ConsentRecurringCancelResponse CRResp = this.CallServiceEndPoint(CreditCardServiceCall.cardClient_ConsentRecurring_Cancel,
                    intConsentID, null, null) as api_ConsentRecurringCancelResponse;

                if (CRResp != null && this.IsCreditCardServiceCallSuccessful(CRResp))
                {
                    // Both values are copied as the reply gives them. The code does not interpret
                    // CancelSuccess, so a reply that passes the success check can still carry
                    // false.
                    Response.CancelSuccess = CRResp.CancelSuccess;
                    Response.CancelledConsentID = CRResp.CancelledConsentID;
                }

                if (this.IsCreditCardError())
                    this.LogErrorToDb();
            }
            catch (Exception Ex)
            {
                this.LogError(Ex);
                this.LogErrorToDb();
            }

            return this.ResponseMessage;
        }
        /// <summary>
        /// Sends new card expiry, email, ZIP and notes for one consent to the modify endpoint, as
        /// the consent ID plus an editor object.
        /// </summary>
        public string ModifyConsentRecurring()
        {
            try
            {
                ModifyConsentRecurringRequestType Request = (ModifyConsentRecurringRequestType)this.InputArguments;
                ModifyConsentRecurringResponseType Response = (ModifyConsentRecurringResponseType)this.OutputArguments;

                this.InitializeWorkFlowLog(Request, "Modify Recurring Consent");
                int intConsentID = Request.ConsentId;

                // CustomerRefID and RPGUID are fixed at "-1" rather than taken from the request.
                // The other editor fields map straight from the request, with Notes going to
                // ServiceDescrip and ZipCode to Zip.
                api_ConsentRecurringEditor crEditor = new api_ConsentRecurringEditor()
                {
                    ExpMonth = Request.ExpMonth,
                    ExpYear = Request.ExpYear,
                    Email = Request.Email,
                    Zip = Request.ZipCode,
                    CustomerRefID = "-1",
                    ServiceDescrip = Request.Notes,
                    RPGUID = "-1"
                };

                api_ConsentModifyResponse CRResp = this.CallServiceEndPoint(CreditCardServiceCall.cardClient_ConsentRecurring_Modify,
                    intConsentID, crEditor, null) as api_ConsentModifyResponse;

                if (CRResp != null && this.IsCreditCardServiceCallSuccessful(CRResp))
                {
                    // On success the response echoes the requested consent ID; nothing is read
                    // back from the modify reply.
                    Response.ID = intConsentID;
                }

                if (this.IsCreditCardError())
                    this.LogErrorToDb();
            }
            catch (Exception Ex)
            {
                this.LogError(Ex);
                this.LogErrorToDb();
            }

            return this.ResponseMessage;
        }

        /// <summary>
        /// Generates the consent-agreement receipt as HTML for a chosen recipient and stores it in
        /// Response.ReceiptHtml.
        /// </summary>
        public string GetConsentRecurringReceipt(string requestMessage, IDBContext idbContext)
        {
            try
            {
                GetConsentRecurringReceiptRequestType Request = (GetConsentRecurringReceiptRequestType)this.InputArguments;
                GetConsentRecurringReceiptResponseType Response = (GetConsentRecurringReceiptResponseType)this.OutputArguments;

                // The form type is always the consent-agreement email form.
                int intForm = (int)CRFormType.Email_ConsentAgreement;
                // Recipient text is trimmed and compared case-insensitively: " cust " selects
                // SINGLE_CUSTOMER, "dual" selects DUAL, and any other text, including MERCH,
                // leaves SINGLE_MERCHANT. A null RecipientEnumText throws on Trim and ends in the
                // catch block with no receipt.
                int intRecipient = (int)PledgeConstants.PayerTypes.SINGLE_MERCHANT;
                if (string.Compare(Request.RecipientEnumText.Trim(), "MERCH", StringComparison.InvariantCultureIgnoreCase) == 0)
                    intRecipient = (int)PledgeConstants.PayerTypes.SINGLE_MERCHANT;
                else if (string.Compare(Request.RecipientEnumText.Trim(), "CUST", StringComparison.InvariantCultureIgnoreCase) == 0)
                    intRecipient = (int)PledgeConstants.PayerTypes.SINGLE_CUSTOMER;
                else if (string.Compare(Request.RecipientEnumText.Trim(), "DUAL", StringComparison.InvariantCultureIgnoreCase) == 0)
                    intRecipient = (int)PledgeConstants.PayerTypes.DUAL;



                int intConsentID = Request.ConsentID;
                string strRecipientEnumText = Request.RecipientEnumText;
                // Consent ID, form and recipient are passed as the endpoint's three arguments, in
                // that order.
                api_ReceiptQryResponse RecQryResp = this.CallServiceEndPoint(CreditCardServiceCall.cardClient_ReceiptGenerate_DS,
                        intConsentID, intForm, intRecipient) as api_ReceiptQryResponse;

                if (RecQryResp != null && this.IsCreditCardServiceCallSuccessful(RecQryResp))
                {
                    Response.ReceiptHtml = RecQryResp.ReceiptHtml;
                }

                if (this.IsCreditCardError())
                    this.LogErrorToDb();
            }
            catch (Exception Ex)
            {
                this.LogError(Ex);
                this.LogErrorToDb();
            }

            return this.ResponseMessage;
        }

        /// <summary>
        /// Uses the same recipient mapping, form and endpoint as GetConsentRecurringReceipt, so
        /// both produce the same receipt for the same request.
        /// </summary>
        public string GetConsentRecurringReceipt_DS(string requestMessage, IDBContext idbContext)
        {
            try
            {
                GetConsentRecurringReceiptRequestType Request = (GetConsentRecurringReceiptRequestType)this.InputArguments;
                GetConsentRecurringReceiptResponseType Response = (GetConsentRecurringReceiptResponseType)this.OutputArguments;

                int intConsentID = Request.ConsentID;

                int intForm = (int)CRFormType.Email_ConsentAgreement;

                int intRecipient = (int)PledgeConstants.PayerTypes.SINGLE_MERCHANT;
                if (string.Compare(Request.RecipientEnumText.Trim(), "MERCH", StringComparison.InvariantCultureIgnoreCase) == 0)
                    intRecipient = (int)PledgeConstants.PayerTypes.SINGLE_MERCHANT;
                else if (string.Compare(Request.RecipientEnumText.Trim(), "CUST", StringComparison.InvariantCultureIgnoreCase) == 0)
                    intRecipient = (int)PledgeConstants.PayerTypes.SINGLE_CUSTOMER;
                else if (string.Compare(Request.RecipientEnumText.Trim(), "DUAL", StringComparison.InvariantCultureIgnoreCase) == 0)
                    intRecipient = (int)PledgeConstants.PayerTypes.DUAL;

                api_ReceiptQryResponse RecQryResp = this.CallServiceEndPoint(CreditCardServiceCall.cardClient_ReceiptGenerate_DS,
                        intConsentID, intForm, intRecipient) as api_ReceiptQryResponse;
                
                if (RecQryResp != null && this.IsCreditCardServiceCallSuccessful(RecQryResp))
                {
                    Response.ReceiptHtml = RecQryResp.ReceiptHtml;
                }

                if (this.IsCreditCardError())
                    this.LogErrorToDb();
            }
            catch (Exception Ex)
            {
                this.LogError(Ex);
                this.LogErrorToDb();
            }

            return this.ResponseMessage;
        }
    }
}
