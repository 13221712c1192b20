/*
 * Runs two transactions through a TransactionRunner over one TransactionService and checks that
 * work saved in a child context reaches the store only when its transaction completes. The
 * completed transaction leaves the running list at completion. The abandoned one stays current
 * until the service is disposed, which disposes it and clears the current transaction. A fresh
 * ObjectContext then finds the completed disease and not the abandoned one.
 */
using System;
using System.IO;
using System.Net.Http;
using cyviRix.Prm.BusinessObject;
using FrameworkBO.Host;
using FrameworkBO.MobileNeo;
using FrameworkBO.Transactions;
using Neo.Core;
using Xunit;

namespace FrameworkBO.Tests.Platform
{
    [Collection("Start")]
    public class ServerTransactionTests
    {
        [Fact]
        public void WorkOfTheTransactionsChildContextsIsSavedOnlyWhenItCompletes()
        {
            using (ServerHost.Start(new StringWriter()))
            using (var request = new HttpRequestMessage())
            {
                var transactions = new TransactionService(request);
                var runner = new TransactionRunner(new DBContextProvider(), transactions);
                Guid completedId = Guid.NewGuid(), abandonedId = Guid.NewGuid(), kept = Guid.NewGuid(), dropped = Guid.NewGuid();

                using (ServerTransaction transaction = runner.StartTransaction(completedId, "Add disease"))
                {
                    Assert.Same(transaction, transactions.GetRunningTransaction(completedId));
                    using (ObjectContext child = transaction.GetChildContext("Disease list"))
                    {
                        new ListDiseaseFactory(child).CreateObject(kept).Name = "Asthma";
                        child.SaveChanges();
                    }
                    transaction.CompleteTransaction();
                    Assert.True(transaction.IsCompleted);
                    Assert.Null(transactions.GetRunningTransaction(completedId));
                }

                // This transaction is kept out of a using block on purpose: it is ended by
                // disposing the service below, never by CompleteTransaction.
                ServerTransaction abandoned = runner.StartTransaction(abandonedId, "Add disease");
                using (ObjectContext child = abandoned.GetChildContext("Disease list"))
                {
                    new ListDiseaseFactory(child).CreateObject(dropped).Name = "Gout";
                    child.SaveChanges();
                }
                Assert.Same(abandoned, transactions.GetCurrentRunningTransaction());
                transactions.Dispose();
                Assert.True(abandoned.IsDisposed);
                Assert.Null(transactions.GetCurrentRunningTransaction());

                // A new context outside both transactions sees only what reached the store, so
                // SaveChanges on a child context is not enough by itself.
                using (var oc = new ObjectContext())
                {
                    Assert.Equal("Asthma", new ListDiseaseFactory(oc).FindObject(kept).Name);
                    Assert.Null(new ListDiseaseFactory(oc).FindObject(dropped));
                }
            }
        }
    }
}
