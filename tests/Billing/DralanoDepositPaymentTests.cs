/*
 * Posts partially approved card payments from the client side and reads back what the server
 * stored. Each test starts a local server host and points the static client context at it. It
 * opens an accounts-receivable batch and saves it. It then calls the server's
 * "ApplyPaymentToDralanoPrm" sync task with positional arguments, and reads the resulting deposit
 * and card history through a fresh ObjectContext.
 */
using System;
using System.IO;
using cyviRix.Framework.Context;
using cyviRix.Framework.Service;
using cyviRix.Prm.BusinessObject;
using FrameworkBO.Host;
using FrameworkBO.Util.CreditCard;
using Neo.Core;
using Xunit;

namespace FrameworkBO.Tests.Billing
{
    /// <summary>
    /// xUnit runs tests in one collection one after another, so hosts started here and the static
    /// PRMServerContext.Current cannot clash with other "Start" tests.
    /// </summary>
    [Collection("Start")]
    public class DralanoDepositPaymentTests
    {
        // The client posts a partially approved card payment (100 asked, 80 authorized) through the server's sync task:
        // the deposit carries the authorized 80 with a note naming both amounts, and the card transaction history
        // records the processor's transaction against that deposit.
        [Fact]
        public void PartiallyApprovedCardPaymentIsPostedForTheAuthorizedAmountAndRecorded()
        {
            // The host runs for the using block, and TextWriter.Null discards its output.
            using (ServerHost.Start(TextWriter.Null))
            {
                // This has to be set before the sync task call, which reaches the server through
                // PRMServerContext.Current.
                PRMServerContext.Current = new PRMServerContext("127.0.0.1", 8000, "127.0.0.1", "cyviRix", false);
                var context = new ObjectContext();
                // Card processing is switched on here; it is saved together with the batch.
                new ListProductParameterFactory(context).CreateObject(SystemGuid.CreditCardProcessingEnabled).BoolValue = true;
                ARBatch batch = new ARBatchFactory(context).CreateObject();
                batch.Name = "Card payments";
                batch.ARBatchState = ARBatchStateEnum.Open;
                // The batch is saved, and therefore visible to the server, before the call.
                context.SaveChanges();
                Guid responsibleParty = Guid.NewGuid();

                // The arguments are positional and must follow the server method's parameter
                // order. 100 is the amount asked, 5101 comes back as history.TxID, "Copay" is the
                // note, true goes with the partial-approval flag and 80 is the authorized amount.
                ApplyPaymentToDralanoResponseType response = SyncTaskManagerClient.StartSyncTaskWithMethod<ApplyPaymentToDralanoResponseType>(PRMServerContext.Current,
                    typeof(CreditCardWindowsSyncTaskWrapper), "ApplyPaymentToDralanoPrm", responsibleParty, batch.ARBatchUid, 100m, 5101, Guid.Empty, Guid.Empty,
                    "Copay", "VISA", Guid.NewGuid(), true, 80m, 0, null);

                // A new context reads what the server committed, not the objects still cached in
                // context.
                var after = new ObjectContext();
                Deposit deposit = new DepositFactory(after).FindObject(new Guid(response.DepositUid));
                Assert.Equal(80m, deposit.Amount);
                // The note is followed by two spaces and then the partial note; only the prefix is
                // checked because the rest of the text names the amounts.
                Assert.StartsWith("Copay  Partial payment amount of ", deposit.Comment);
                Assert.Equal(responsibleParty, deposit.ResponsiblePartyUid);
                Assert.Equal(batch.ARBatchUid, deposit.ARBatchUid);
                // The query binds DepositUid into the {0} placeholder, which ties the history row
                // to this deposit.
                CreditCardTransactionHistory history = new CreditCardTransactionHistoryFactory(after).FindFirst("DepositUid = {0}", deposit.DepositUid);
                Assert.Equal(5101, history.TxID);
                Assert.True(history.IsPartialApproval);
                Assert.Equal(80m, history.ResponseAuthorizedAmount);
            }
        }

        // A partially approved card payment sent without notes (not from the portal) is posted too: the deposit carries
        // the authorized 80 with the partial-payment note alone.
        [Fact]
        public void PartiallyApprovedCardPaymentWithoutNotesIsPostedWithThePartialNote()
        {
            using (ServerHost.Start(TextWriter.Null))
            {
                PRMServerContext.Current = new PRMServerContext("127.0.0.1", 8000, "127.0.0.1", "cyviRix", false);
                var context = new ObjectContext();
                new ListProductParameterFactory(context).CreateObject(SystemGuid.CreditCardProcessingEnabled).BoolValue = true;
                ARBatch batch = new ARBatchFactory(context).CreateObject();
                batch.Name = "Card payments";
                batch.ARBatchState = ARBatchStateEnum.Open;
                context.SaveChanges();

                // Same call as above with null notes and transaction id 5102, so it does not
                // collide with the first test's history.
                ApplyPaymentToDralanoResponseType response = SyncTaskManagerClient.StartSyncTaskWithMethod<ApplyPaymentToDralanoResponseType>(PRMServerContext.Current,
                    typeof(CreditCardWindowsSyncTaskWrapper), "ApplyPaymentToDralanoPrm", Guid.NewGuid(), batch.ARBatchUid, 100m, 5102, Guid.Empty, Guid.Empty,
                    null, "VISA", Guid.NewGuid(), true, 80m, 0, null);

                Deposit deposit = new DepositFactory(new ObjectContext()).FindObject(new Guid(response.DepositUid));
                Assert.Equal(80m, deposit.Amount);
                // With no notes, the comment begins directly with the partial note and has no
                // leading spaces.
                Assert.StartsWith("Partial payment amount of ", deposit.Comment);
            }
        }
    }
}
