/*
 * Renews the web widget session key on request. It casts the inherited InputArguments and
 * OutputArguments to their session-key types, starts a workflow log, asks the base class to reset
 * the key, and then either copies the new key and expiry or blanks them. A reported error or a
 * thrown exception is written to the database log, and the inherited ResponseMessage is returned
 * either way.
 */
using System;
using cyviRix.Framework.Interfaces;

namespace FrameworkBO.Util.CreditCard
{
    internal class CreditCardMaintenance : CreditCardBase
    {
        public CreditCardMaintenance()
        {
        }

        public CreditCardMaintenance(string className, string methodName, string requestMessage, IDBContext idbContext) :
            base(className, methodName, requestMessage, idbContext)
        {
        }

        public string GetNewSessionKey()
        {
            try
            {
                GetNewSessionKeyRequestType inArgs = (GetNewSessionKeyRequestType)InputArguments;
                GetNewSessionKeyResponseType outArgs = (GetNewSessionKeyResponseType)OutputArguments;
                // PersonUid is echoed first, so the response carries it even when the reset later
                // fails or throws.
                outArgs.PersonUid = inArgs.PersonUid;

                // Initialize WorkFlow Log with the user/request ID.
                InitializeWorkFlowLog(inArgs, "User Request - Get New Session Key");
                // The outcome is read back afterwards through IsCreditCardError and the inherited
                // WebWidgetSessionKey properties.
                ResetSessionKey();

                if (!IsCreditCardError())
                {
                    AddWorkFlowLogStep("Daily session key renewed successfully.");
                    outArgs.WebWidgetSessionKey = WebWidgetSessionKey;
                    outArgs.WebWidgetSessionKeyExpires = WebWidgetSessionKeyExpires;
                    // The key itself is masked in the log; only its expiry is written in clear.
                    AddWorkFlowLogStep("New Session Key : ********");
                    AddWorkFlowLogStep(string.Format("Expiration Date : {0}", WebWidgetSessionKeyExpires));
                }
                else
                {
                    AddWorkFlowLogStep("Daily session key was not renewed.");
                    // Both fields are blanked, so a failed renewal does not hand back an earlier
                    // key.
                    outArgs.WebWidgetSessionKey = string.Empty;
                    outArgs.WebWidgetSessionKeyExpires = string.Empty;
                    // Log error and save workflow log.
                    LogErrorToDb();
                }
            }
            catch (Exception ex)
            {
                // The output fields set after the throw point are skipped, so the response holds
                // only what was assigned before the exception.
                LogError(ex);
                LogErrorToDb();
            }

            return ResponseMessage;
        }
    }
}
