/*
 * Runs a card consent batch from one superbill to a posted deposit. The test links a responsible
 * party, account, superbill and a financial center at merchant 1, gives the superbill an
 * unassigned balance of 60, and stores an annual consent for that party at merchant 1. It then
 * creates the batch from the superbill list and generates its details, and the handler named by
 * the batch type's ProcessAQN does the charging. A fresh context reads back the detail and the
 * deposit.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using cyviRix.Framework.Context;
using cyviRix.FrameworkBO.BatchProcessHandlers;
using cyviRix.Prm.BusinessObject;
using FrameworkBO.Host;
using FrameworkBO.Util.CreditCard;
using Neo.Core;
using Stubs.CardProcessor;
using Xunit;

namespace FrameworkBO.Tests.Billing
{
    /// <summary>
    /// Tests in this collection never run in parallel, since each starts the server and sets the
    /// static PRMServerContext.Current.
    /// </summary>
    [Collection("Start")]
    public class CardConsentBatchTests
    {
        // A consent batch made from a superbill: its detail (the responsible party at the financial center's merchant),
        // run through the batch type's handler, charges the party's annual consent at the processor (stand-in) for the
        // superbill's unassigned balance, posts that as a deposit in a new AR batch and records it in the detail.
        [Fact]
        public void ConsentBatchChargesTheSuperbillsBalanceToTheStoredConsentAndPostsTheDeposit()
        {
            using (ServerHost.Start(TextWriter.Null))
            using (var processor = new CardProcessorStandIn("ACCT-1", "TOKEN-1"))
            {
                PRMServerContext.Current = new PRMServerContext("127.0.0.1", 8000, "127.0.0.1", "cyviRix", false);
                var context = new ObjectContext();
                CardBackOfficeTests.Setting(context, "EasyPay AuthenticateApiCredentialsUri", processor.Url);
                CardBackOfficeTests.Setting(context, "EasyPay AuthenticateAccountCode", "ACCT-1");
                CardBackOfficeTests.Setting(context, "EasyPay AuthenticateToken", "TOKEN-1");
                new ListProductParameterFactory(context).CreateObject(SystemGuid.CreditCardProcessingEnabled).BoolValue = true;
                // The batch type is created under the uid the batch helper uses, with the
                // handler's assembly-qualified name in ProcessAQN, so generation can find the
                // handler.
                ListBatchProcessType type = new ListBatchProcessTypeFactory(context).CreateObject(SystemGuid.CreditCardConsentsBatchProcessTypeUid);
                type.Name = "Card consents";
                type.ProcessAQN = "FrameworkBO.BatchProcessHandlers.CreditCardConsents, FrameworkBO";
                AccountResponsibleParty party = new AccountResponsiblePartyFactory(context).CreateObject();
                Account account = new AccountFactory(context).CreateObject();
                account.AccountResponsiblePartyUid = party.AccountResponsiblePartyUid;
                FinancialCenter center = new FinancialCenterFactory(context).CreateObject();
                // The center's MerchantId "1" matches the consent's MerchID, so the charge goes to
                // the merchant the consent is held at.
                center.MerchantId = "1";
                Superbill superbill = new SuperbillFactory(context).CreateObject();
                superbill.AccountUid = account.AccountUid;
                superbill.FinancialCenterUid = center.FinancialCenterUid;
                superbill.ServiceDateStart = DateTime.Today.AddDays(-10);
                AR_ViewSuperbillAggregate balance = new AR_ViewSuperbillAggregateFactory(context).CreateObject();
                balance.SuperbillUid = superbill.SuperbillUid;
                // 60 is within the consent's per-charge limit of 100 and lifetime limit of 500.
                balance.UnAssignedLiabilityBalance = 60m;
                context.SaveChanges();
                processor.AddConsent(new CardConsent { MerchID = 1, RPGUID = party.AccountResponsiblePartyUid.ToString(), CardType = "VISA", AcctMask = "1111",
                    StartDate = DateTime.Today.AddDays(-1), EndDate = DateTime.Today.AddYears(1), CreatedOn = DateTime.Now, LimitPerCharge = 100m, LimitLifeTime = 500m });

                // The returned batch uid is the key for both generating and finding its details.
                Guid batchUid = CreditCardConsentBatchProcessHelper.CreateBatchProcessForCreditCardConsent(context, CreditCardConsentBatchProcessHelper.GetSortedSuperbillList(context, new[] { superbill.SuperbillUid }.ToList()));
                new BatchProcessServiceFactory().GenerateDetail(PRMServerContext.Current, batchUid);

                var after = new ObjectContext();
                BatchProcessDetail detail = new BatchProcessDetailFactory(after).Find("BatchProcessUid = {0}", batchUid).Single();
                Assert.Equal(party.AccountResponsiblePartyUid, detail.Uid);
                // Single() also asserts that generation made exactly one charge.
                CardTransaction charge = processor.Transactions.Single();
                Assert.Equal(60m, charge.Amount);
                // The detail's XML root holds a Deposit element whose text is the new deposit's
                // uid.
                Deposit deposit = new DepositFactory(after).FindObject(new Guid(XDocument.Parse(detail.DetailXml).Root.Element("Deposit").Value));
                Assert.Equal(60m, deposit.Amount);
                Assert.Equal(party.AccountResponsiblePartyUid, deposit.ResponsiblePartyUid);
                Assert.Equal(charge.ID.ToString(), deposit.ReferenceNumber);
                Assert.True(deposit.ARBatch.IsOpen);
            }
        }
    }
}
