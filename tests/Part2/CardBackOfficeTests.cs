using System;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using cyviRix.Framework.Context;
using cyviRix.Framework.Service;
using cyviRix.Prm.BusinessObject;
using FrameworkBO.Host;
using FrameworkBO.Util.CreditCard;
using Neo.Core;
using Stubs.CardProcessor;
using Xunit;

namespace FrameworkBO.Tests.Part2
{
    [Collection("Start")]
    public class CardBackOfficeTests
    {
        // The back office voids the card payment behind a deposit: the request goes to the server's CreditCardUtilities as
        // the client sends it; the processor (stand-in) is asked for the transaction, finds it open and voids it, and the
        // deposit's recorded card transaction goes.
        [Fact]
        public void VoidOfAnOpenCardPaymentVoidsItAtTheProcessorAndDropsItsHistory()
        {
            using (ServerHost.Start(TextWriter.Null))
            using (var processor = new CardProcessorStandIn("ACCT-1", "TOKEN-1"))
            {
                PRMServerContext.Current = new PRMServerContext("127.0.0.1", 8000, "127.0.0.1", "cyviRix", false);
                processor.Transactions.Add(new CardTransaction { ID = 5101, MerchID = 1, Amount = 40m, Status = 0, CreatedOn = DateTime.Now, FirstName = "Ann", LastName = "Lee" });
                var context = new ObjectContext();
                Setting(context, "EasyPay AuthenticateApiCredentialsUri", processor.Url);
                Setting(context, "EasyPay AuthenticateAccountCode", "ACCT-1");
                Setting(context, "EasyPay AuthenticateToken", "TOKEN-1");
                Guid depositUid = Guid.NewGuid();
                CreditCardTransactionHistory history = new CreditCardTransactionHistoryFactory(context).CreateObject();
                history.DepositUid = depositUid;
                history.TxID = 5101;
                history.MerchID = "1";
                history.PaymentAmount = 40m;
                context.SaveChanges();

                var request = new ClientRequestType { ActionName = "TransactionVoid", InputArguments = new InputArgumentsType { TransactionVoid = new TransactionVoidRequestType { DepositUid = depositUid.ToString() } } };
                string reply = SyncTaskManagerClient.StartSyncTaskWithMethod<string>(PRMServerContext.Current, typeof(CreditCardUtilities), "ClientRequest", Xml(request));

                ServerResponseType response = (ServerResponseType)new XmlSerializer(typeof(ServerResponseType)).Deserialize(new StringReader(reply));
                Assert.Null(response.Error);
                Assert.Equal(depositUid.ToString(), response.Results.TransactionVoid.DepositUid);
                Assert.Equal(3, processor.Transactions.Single(t => t.ID == 5101).Status);
                Assert.Null(new CreditCardTransactionHistoryFactory(new ObjectContext()).FindFirst("DepositUid = {0}", depositUid));
            }
        }

        internal static void Setting(ObjectContext context, string name, string value)
        {
            ListProductParameter parameter = new ListProductParameterFactory(context).CreateObject();
            parameter.ParameterName = name;
            parameter.StringValue = value;
        }

        private static string Xml(object value)
        {
            var writer = new StringWriter();
            new XmlSerializer(value.GetType()).Serialize(writer, value);
            return writer.ToString();
        }
    }
}
