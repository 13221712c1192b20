/*
 * Records a card payment in Dralano. It reads the apply-payment request, works out the payment
 * source and the amount actually accepted, and adjusts the notes. It then applies the payment
 * through the base class and, only when that succeeds, writes a card transaction history row.
 * Request and response come from CreditCardBase's InputArguments and OutputArguments. Exceptions
 * are logged and swallowed, and the base class's ResponseMessage is returned in every case.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.Serialization.Formatters;
using System.ServiceModel;
using System.ServiceModel.Channels;

using FrameworkBO.CardProc;
using FrameworkBO.PledgeRegistration;
using FrameworkBO.Util;

using cyviRix.Prm.BusinessObject;
using cyviRix.Framework.Interfaces;
using cyviRix.Framework.Reporting;

namespace FrameworkBO.Util.CreditCard
{
    internal class DralanoDepositPayment : CreditCardBase
    {
        public DralanoDepositPayment()
            : base()
        {

        }

        public DralanoDepositPayment(string className, string methodName, string requestMessage, IDBContext idbContext)
            : base(className, methodName, requestMessage, idbContext)
        {

        }
        public string ApplyPaymentToDralano(IDBContext idbContext, string sClientRequest)
        {
            try
            {
                ApplyPaymentToDralanoRequestType Request = (ApplyPaymentToDralanoRequestType)this.InputArguments;
                ApplyPaymentToDralanoResponseType Response = (ApplyPaymentToDralanoResponseType)this.OutputArguments;
                this.InitializeWorkFlowLog(Request, "Apply Payment To Dralano");

                //convert the payment source to the CreditCardTransactionSourceOfPayment enum
                CreditCardTransactionHistoryBase.SourceOfPayments eSourceOfPayment = CreditCardTransactionHistoryBase.SourceOfPayments.BACKOFFICE;
                // The submitting application is converted to SourceOfPayments; if that conversion
                // throws, BACKOFFICE stays as the source.
                try
                {
                    eSourceOfPayment = (CreditCardTransactionHistoryBase.SourceOfPayments)Request.ApplicationSubmittingPayment;
                }
                catch { }

                // Nothing is applied when the base class already reports a card error.
                if (!this.IsCreditCardError())
                {
                    //if portal submits full amount, log where the payment amount note
                    if (eSourceOfPayment == CreditCardTransactionHistoryBase.SourceOfPayments.PORTAL)
                        Request.Notes = Request.Notes + "\r\n" + "Portal payment amount was accepted by the credit card vendor.";

                    // For a partial authorization, PartialAuthAmount is applied instead of
                    // PaymentAmount. Both amounts go into the note in the current culture's
                    // currency format; 40 and 100 under en-US give $40.00 and $100.00. A portal
                    // partial payment gets both the portal line and the partial text.
                    decimal decPaymentAmount = Request.PaymentAmount;
                    if(Request.IsPartial)
                    {
                        decPaymentAmount = Request.PartialAuthAmount;

                        string strPartialDesc = "Partial payment amount of " + string.Format("{0:C}",decPaymentAmount) + " was accepted by the credit card vendor and not the full amount of " +
                            string.Format("{0:C}",Request.PaymentAmount) + ".";
                        // Notes may be null here. A null or empty
                        // note is replaced, and a non-empty one gets the partial text appended
                        // after two spaces.
                        if (!string.IsNullOrEmpty(Request.Notes))
                            Request.Notes = Request.Notes + "  " + strPartialDesc;
                        else
                            Request.Notes = strPartialDesc;
                    }
                    // An empty or whitespace FinancialCenterUid becomes Guid.Empty. Every other
                    // UID is parsed with new Guid while the call's arguments are built, so null or
                    // malformed text throws into the catch block before anything is applied.
                    Guid BillFinancialCenterUID = string.IsNullOrWhiteSpace(Request.FinancialCenterUid) ? Guid.Empty : new Guid(Request.FinancialCenterUid);
                    if (this.ApplyPaymentToDralano(new Guid(Request.AccountResponsiblePartyUid), BillFinancialCenterUID, new Guid(Request.ARBatchUid), decPaymentAmount, Request.TxID.ToString(), new Guid(Request.AppointmentUid), new Guid(Request.DepositMacroUid), Request.Notes, new Guid(Request.PaymentTypeUid),Request.CardTypeName))
                    {
                        // The history row is written only after a successful apply and stores both
                        // the partial and full amounts, the fixed label "Annual" and the merchant
                        // ID. It also parses Response.DepositUid, so that field must hold a GUID
                        // string by now, or the row is skipped through the catch.
                        this.InsertDralanoCreditCardTransactionHistory( new Guid(Request.AccountResponsiblePartyUid),Request.TxID, DateTime.UtcNow, 
                            Request.IsPartial, Request.PartialAuthAmount, Request.PaymentAmount, "Annual",
                            CreditCardMerchantId, new Guid(Response.DepositUid),eSourceOfPayment, null);
                    }


                    if (this.IsCreditCardError())
                        this.LogErrorToDb();
                }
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
