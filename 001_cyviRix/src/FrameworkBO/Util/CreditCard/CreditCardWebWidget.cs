/*
 * Builds the encrypted links that open the card processor's payment widget and reads the delimited
 * value the widget returns, putting each into the handler's results. Each public method fills its
 * own result from the request's matching input and returns ResponseMessage. EncryptedUrl first
 * makes sure a current session key is held, refreshing it through ResetSessionKey when it is
 * blank, unparseable or expired. It then joins the widget fields, encrypts them and appends the
 * index, IV and data to the base URI. The parsers pad the split value to six fields and parse the
 * id and amount leniently, so short values give zeros and empty strings.
 */
using System;
using System.Globalization;
using System.Linq;
using cyviRix.Framework.Interfaces;

namespace FrameworkBO.Util.CreditCard
{
    /// <summary>
    /// Handles the payment widget's requests: the encrypted links to the card processor's widget (one-time payment,
    /// annual and recurring consent) and reading the value the widget hands back. A link carries the widget's fields
    /// (merchant, session key, responsible party, amount, note, return address) Triple-DES encrypted with the
    /// "EasyPay WebWidgetEncryptionKey" setting, after the "EasyPay WebWidgetBaseUri" setting. The widget hands back
    /// "status|id|amount|card mask|card type|message", the id being the transaction's or the consent's.
    /// </summary>
    internal class CreditCardWebWidget : CreditCardBase
    {
        public CreditCardWebWidget()
        {
        }

        public CreditCardWebWidget(string className, string methodName, string requestMessage, IDBContext idbContext) :
            base(className, methodName, requestMessage, idbContext)
        {
        }

        public string GetOneTimePaymentEncryptedURL()
        {
            var inArgs = ClientRequest.InputArguments.GetOneTimePaymentUrl;
            // The URL is null when no session key could be obtained, and the response then also
            // carries that error.
            string url = EncryptedUrl("OneTime", inArgs.AccountResponsiblePartyUid, inArgs.CreditCardNote, inArgs.PaymentAmount, inArgs.RedirectURL);
            Results.GetOneTimePaymentUrl = new GetOneTimePaymentUrlResponseType { URL = url };
            return ResponseMessage;
        }

        public string GetAnnualConsentEncryptedURL()
        {
            var inArgs = ClientRequest.InputArguments.GetAnnualConsentUrl;
            // Consent links send an amount of "0.00" and an empty redirect address.
            Results.GetAnnualConsentUrl = new GetAnnualConsentUrlResponseType { URL = EncryptedUrl("Annual", inArgs.AccountResponsiblePartyUid, inArgs.CreditCardNote, 0m, null) };
            return ResponseMessage;
        }

        public string GetRecurringConsentEncryptedURL()
        {
            var inArgs = ClientRequest.InputArguments.GetRecurringConsentUrl;
            Results.GetRecurringConsentUrl = new GetRecurringConsentUrlResponseType { URL = EncryptedUrl("Recurring", inArgs.AccountResponsiblePartyUid, inArgs.CreditCardNote, 0m, null) };
            return ResponseMessage;
        }

        public string ParseOneTimePaymentWidgetReturnValue()
        {
            // Split pads the value to six entries, so indexes 0 to 5 always exist. Only an exact,
            // upper-case "APPROVED" counts as approved.
            string[] values = Split(ClientRequest.InputArguments.OneTimePaymentWidgetReturnValue.DelimitedPaymentResponse);
            Results.OneTimePaymentWidgetReturnValue = new OneTimePaymentWidgetReturnValueResponseType
            {
                IsApproved = values[0] == "APPROVED",
                TxID = Id(values[1]),
                PaymentAmount = Amount(values[2]),
                AcctMask = values[3],
                CardType = values[4],
                RespMsg = values[5]
            };
            return ResponseMessage;
        }

        public string ParseAnnualConsentWidgetReturnValue()
        {
            string[] values = Split(ClientRequest.InputArguments.AnnualConsentWidgetReturnValue.DelimitedPaymentResponse);
            Results.AnnualConsentWidgetReturnValue = new AnnualConsentWidgetReturnValueResponseType
            {
                IsApproved = values[0] == "APPROVED", ConsentID = Id(values[1]), AcctMask = values[3], CardType = values[4], RespMsg = values[5]
            };
            return ResponseMessage;
        }

        public string ParseRecurringConsentWidgetReturnValue()
        {
            string[] values = Split(ClientRequest.InputArguments.RecurringConsentWidgetReturnValue.DelimitedPaymentResponse);
            Results.RecurringConsentWidgetReturnValue = new RecurringConsentWidgetReturnValueResponseType
            {
                IsApproved = values[0] == "APPROVED", ConsentID = Id(values[1]), AcctMask = values[3], CardType = values[4], RespMsg = values[5]
            };
            return ResponseMessage;
        }

        /// <summary>The widget's link, with a session key that is still valid (a new one is asked for when it has run out).</summary>
        private string EncryptedUrl(string widget, string accountResponsiblePartyUid, string note, decimal amount, string redirectUrl)
        {
            DateTime expires;
            // A refresh is needed when the key is blank, the expiry does not parse, or the expiry
            // is at or before the current local time.
            if (string.IsNullOrEmpty(WebWidgetSessionKey) || !DateTime.TryParse(WebWidgetSessionKeyExpires, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out expires) || expires <= DateTime.Now)
            {
                ResetSessionKey();
                // Any error recorded earlier in the handler also stops the link here.
                if (IsCreditCardError())
                    return null;
            }

            // The field order is fixed. Text values are escaped, while the widget name and the
            // invariant-culture numbers are not; an amount of 12.5 becomes "12.50".
            string fields = string.Join("&", new[]
            {
                "Widget=" + widget,
                "MerchID=" + CreditCardMerchantId.ToString(CultureInfo.InvariantCulture),
                "SessKey=" + Uri.EscapeDataString(WebWidgetSessionKey),
                "RPGUID=" + Uri.EscapeDataString(accountResponsiblePartyUid ?? string.Empty),
                "Amount=" + amount.ToString("0.00", CultureInfo.InvariantCulture),
                "Note=" + Uri.EscapeDataString(note ?? string.Empty),
                "RedirectURL=" + Uri.EscapeDataString(redirectUrl ?? string.Empty)
            });
            // The encryption returns two strings: the first is sent as IV and the second as Data.
            string[] ivAndData = new EPCrypto(WebWidgetEncryptionKey, "A").Encrypt(fields);
            // The base URI setting is used unchanged, so it must already end at a point where
            // "EIndex=" can follow.
            return WebWidgetBaseUri + "EIndex=" + Uri.EscapeDataString(WebWidgetEindex) + "&IV=" + Uri.EscapeDataString(ivAndData[0]) + "&Data=" + Uri.EscapeDataString(ivAndData[1]);
        }

        private static int Id(string value)
        {
            int id;
            // Anything that is not a plain integer, including an empty string, gives 0.
            return int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out id) ? id : 0;
        }

        private static decimal Amount(string value)
        {
            decimal amount;
            // Thousands separators and a decimal point are accepted, so "1,234.50" gives 1234.50.
            // Empty or malformed values give 0.
            return decimal.TryParse(value, NumberStyles.Number, CultureInfo.InvariantCulture, out amount) ? amount : 0m;
        }

        private static string[] Split(string delimited)
        {
            // A null value splits into one empty field. For example, "APPROVED|77|10.00" gives
            // three fields plus three empty ones, and longer values keep their extra fields.
            string[] values = (delimited ?? string.Empty).Split('|');
            return values.Concat(Enumerable.Repeat(string.Empty, Math.Max(0, 6 - values.Length))).ToArray();
        }
    }
}
