/*
 * Follows the one-time card payment widget from the client side. Settings saved in the store point
 * the server at a local card processor and give it the widget's key and merchant id. Each step is
 * a sync task call through Call: the server returns an encrypted widget link, Visit fetches it,
 * and the server parses what the processor returned. The processor records a transaction only
 * after ApproveNextWidgetPayment. The second parse of the same link then reads as paid.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using cyviRix.Framework.Context;
using cyviRix.Framework.Service;
using cyviRix.Prm.BusinessObject;
using FrameworkBO.Host;
using FrameworkBO.Util.CreditCard;
using Neo.Core;
using Stubs.CardProcessor;
using Xunit;

namespace FrameworkBO.Tests.Billing
{
    /// <summary>
    /// The payment widget, as the client reaches it through the server's sync task: the server builds the encrypted link
    /// to the card processor's widget (stand-in) from the settings, the cardholder's visit there hands back the widget's
    /// value, and the server reads it: unpaid, until a payment is approved, which the processor then holds.
    /// </summary>
    [Collection("Start")]
    public class PaymentWidgetTests
    {
        [Fact]
        public void TheWidgetLinkLeadsToTheProcessorAndItsAnswerReadsUnpaidUntilAPaymentIsApproved()
        {
            using (ServerHost.Start(TextWriter.Null))
            using (var processor = new CardProcessorStandIn("ACCT-1", "TOKEN-1"))
            {
                PRMServerContext.Current = new PRMServerContext("127.0.0.1", 8000, "127.0.0.1", "cyviRix", false);
                var context = new ObjectContext();
                // The flag row is made with its fixed uid, and ProductParameterUid is also set to
                // that uid.
                var enabled = context.CreateObject<ListProductParameter>(SystemGuid.CreditCardProcessingEnabled);
                enabled.ProductParameterUid = SystemGuid.CreditCardProcessingEnabled;
                enabled.ParameterName = "EasyPay EnableCreditCardProcessing";
                enabled.BoolValue = true;
                // CardBackOfficeTests.Setting stores one named setting in context; all of them are
                // saved together.
                CardBackOfficeTests.Setting(context, "EasyPay AuthenticateApiCredentialsUri", processor.Url);
                CardBackOfficeTests.Setting(context, "EasyPay AuthenticateAccountCode", "ACCT-1");
                CardBackOfficeTests.Setting(context, "EasyPay AuthenticateToken", "TOKEN-1");
                CardBackOfficeTests.Setting(context, "EasyPay WebWidgetBaseUri", processor.WidgetUrl);
                CardBackOfficeTests.Setting(context, "EasyPay WebWidgetEncryptionKey", processor.WidgetEncryptionKey);
                CardBackOfficeTests.Setting(context, "EasyPay WebWidgetMerchId", "7");
                context.SaveChanges();
                Guid accountUid = Guid.NewGuid();

                // Arguments: account uid, amount 25, note "Copay" and the return URL the widget
                // sends the cardholder back to.
                string link = Call<string>("GetOneTimePaymentUrl", accountUid, 25m, "Copay", "https://ehr.example/return");
                // The processor's reply to the link is the widget's return value, which the server
                // then parses.
                var unpaid = Call<OneTimePaymentWidgetReturnValueResponseType>("ParseOneTimePaymentWidgetReturnValue", Visit(link));
                // The count is taken before approval to show that the unpaid visit created no
                // transaction.
                int transactionsWhileUnpaid = processor.Transactions.Count;
                processor.ApproveNextWidgetPayment("************1111", "VISA");
                // The same link is visited again; now the processor answers with the approved
                // payment.
                var paid = Call<OneTimePaymentWidgetReturnValueResponseType>("ParseOneTimePaymentWidgetReturnValue", Visit(link));

                Assert.StartsWith(processor.WidgetUrl, link);
                // The note must not appear in clear text in the link.
                Assert.DoesNotContain("Copay", link);
                Assert.False(unpaid.IsApproved);
                Assert.Equal(0, transactionsWhileUnpaid);
                CardTransaction transaction = processor.Transactions.Single();
                Assert.True(paid.IsApproved);
                Assert.Equal(transaction.ID, paid.TxID);
                Assert.Equal(25m, paid.PaymentAmount);
                Assert.Equal("VISA", paid.CardType);
                // The merchant id comes from the "WebWidgetMerchId" setting, 7, and the RPGUID
                // from the account uid passed to GetOneTimePaymentUrl.
                Assert.Equal(7, transaction.MerchID);
                Assert.Equal(accountUid.ToString(), transaction.RPGUID);
            }
        }

        /// <summary>
        /// The arguments are forwarded in order to the server method of the same name on
        /// CreditCardWindowsSyncTaskWrapper.
        /// </summary>
        private static T Call<T>(string method, params object[] arguments)
        {
            return SyncTaskManagerClient.StartSyncTaskWithMethod<T>(PRMServerContext.Current, typeof(CreditCardWindowsSyncTaskWrapper), method, arguments);
        }

        /// <summary>
        /// WebClient is disposed after the download, and a non-success status throws.
        /// </summary>
        private static string Visit(string link)
        {
            using (var client = new WebClient())
                return client.DownloadString(link);
        }
    }
}
