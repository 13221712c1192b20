/*
 * Posts card payments through DepositProcessorServiceTask by way of
 * SyncTaskManagerClient.StartSyncTask, each test against its own started host. Each test saves an
 * open AR batch, and in the second test also a financial center and a corporation. It packs
 * DepositProcessorParameters into the task's parameter array with ToParameters and wraps the
 * untyped reply in DepositProcessorResult. It then loads the new deposit by that result's uid in a
 * fresh context and compares its fields with the parameters.
 */
using System;
using System.IO;
using cyviRix.Framework.Context;
using cyviRix.Framework.Service;
using cyviRix.Prm.BusinessObject;
using FrameworkBO.Host;
using FrameworkBO.Util.Financials.DepositProcessing;
using Neo.Core;
using Xunit;

namespace FrameworkBO.Tests.Billing
{
    [Collection("Start")]
    public class DepositPostingTests
    {
        // An approved card payment is posted as a deposit through the server's sync task: the deposit carries the
        // responsible party, amount and card reference, goes into the open batch suggested, and its payment is on the ledger.
        [Fact]
        public void ApprovedCardPaymentIsPostedAsADepositInTheSuggestedBatch()
        {
            using (ServerHost.Start(TextWriter.Null))
            {
                // PRMServerContext.Current is static, so each test sets it again before the sync
                // task call that receives it.
                PRMServerContext.Current = new PRMServerContext("127.0.0.1", 8000, "127.0.0.1", "cyviRix", false);
                var context = new ObjectContext();
                ARBatch batch = new ARBatchFactory(context).CreateObject();
                batch.Name = "Card payments";
                // The batch is saved as Open before the task runs, and it is the batch passed as
                // the suggested one.
                batch.ARBatchState = ARBatchStateEnum.Open;
                context.SaveChanges();
                // The responsible party is a new uid with no stored row. The test checks only that
                // it is copied onto the deposit.
                Guid responsibleParty = Guid.NewGuid();
                var parameters = new DepositProcessorParameters
                {
                    AccountResponsiblePartyUid = responsibleParty, Amount = 42.50m, ReferenceNumber = "5101",
                    SuggestedArBatchUid = batch.ARBatchUid, Notes = "Paid by card"
                };

                // The reply comes back typed as object and is read only through
                // DepositProcessorResult.
                object reply = SyncTaskManagerClient.StartSyncTask(PRMServerContext.Current, typeof(DepositProcessorServiceTask), parameters.ToParameters());

                var result = new DepositProcessorResult(reply);
                // When posting fails, the result's ErrorMessage becomes the assertion message.
                Assert.True(result.Success, result.ErrorMessage);
                // A new context loads the deposit from storage, not from anything the test
                // created.
                Deposit deposit = new DepositFactory(new ObjectContext()).FindObject(result.DepositUid);
                Assert.Equal(responsibleParty, deposit.ResponsiblePartyUid);
                Assert.Equal(42.50m, deposit.Amount);
                Assert.Equal("5101", deposit.ReferenceNumber);
                Assert.Equal(batch.ARBatchUid, deposit.ARBatchUid);
                // Exactly one ledger detail hangs off the deposit, and it carries the full 42.50.
                Assert.Equal(42.50m, Assert.Single(deposit.AR_LedgerDetailDeposit).Amount);
            }
        }

        // The deposit's financial center and paying corporation, set on the parameters, reach the deposit through the
        // sync task's parameter array.
        [Fact]
        public void CardPaymentPostedThroughTheSyncTaskKeepsItsFinancialCenterAndCorporation()
        {
            using (ServerHost.Start(TextWriter.Null))
            {
                PRMServerContext.Current = new PRMServerContext("127.0.0.1", 8000, "127.0.0.1", "cyviRix", false);
                var context = new ObjectContext();
                ARBatch batch = new ARBatchFactory(context).CreateObject();
                batch.Name = "Card payments";
                batch.ARBatchState = ARBatchStateEnum.Open;
                FinancialCenter center = new FinancialCenterFactory(context).CreateObject();
                Corporation corporation = new CorporationFactory(context).CreateObject();
                context.SaveChanges();
                // Notes is left unset here, unlike in the first test.
                var parameters = new DepositProcessorParameters
                {
                    AccountResponsiblePartyUid = Guid.NewGuid(), Amount = 20m, ReferenceNumber = "5102", SuggestedArBatchUid = batch.ARBatchUid,
                    FinancialCenterUid = center.FinancialCenterUid, CorporationUid = corporation.CorporationUid
                };

                var result = new DepositProcessorResult(SyncTaskManagerClient.StartSyncTask(PRMServerContext.Current, typeof(DepositProcessorServiceTask), parameters.ToParameters()));

                Assert.True(result.Success, result.ErrorMessage);
                Deposit deposit = new DepositFactory(new ObjectContext()).FindObject(result.DepositUid);
                // FinancialCenterUid on the parameters arrives as TargetFinancialCenterUid on the
                // deposit, and CorporationUid arrives as WhoPaidInsuranceCarrierUid. The test pins
                // this mapping between differently named fields.
                Assert.Equal(center.FinancialCenterUid, deposit.TargetFinancialCenterUid);
                Assert.Equal(corporation.CorporationUid, deposit.WhoPaidInsuranceCarrierUid);
            }
        }
    }
}
