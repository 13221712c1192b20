/*
 * Tests batches from creation to deletion: BatchProcessCreator makes them,
 * BatchProcessServiceFactory runs their details and then resets or deletes them. NewType builds an
 * unsaved type row carrying a handler name and a configuration name, and each test saves it
 * together with its other rows. The tests check the status, stored error, detail results and
 * server marker through a fresh ObjectContext, because the service writes through contexts of its
 * own. The last test uses the creator from cyviRix.FrameworkBO.Batch through a three-argument call
 * that returns the new batch's uid.
 */
using System;
using System.IO;
using cyviRix.Framework.Context;
using cyviRix.FrameworkBO.BatchProcessHandlers;
using cyviRix.Prm.BusinessObject;
using FrameworkBO.Batch;
using FrameworkBO.Host;
using Neo.Core;
using Xunit;

namespace FrameworkBO.Tests.BatchProcessing
{
    [Collection("Start")]
    public class BatchRunTests
    {
        private const string PatientPaymentsHandler = "FrameworkBO.BatchProcessHandlers.PatientPayments.ApplyPatientPayments, FrameworkBO";

        // A patient-payment batch made as the batch page makes it: its summary leaves it waiting for upload; running its
        // details hands each staged deposit to auto-allocation (nothing to allocate here), marks the detail completed,
        // completes the batch and leaves no server recorded as running it.
        [Fact]
        public void PaymentBatchIsSummarizedAndItsDetailsRunThroughItsTypesHandler()
        {
            using (ServerHost.Start(TextWriter.Null))
            {
                PRMServerContext.Current = new PRMServerContext("127.0.0.1", 8000, "127.0.0.1", "cyviRix", false);
                var context = new ObjectContext();
                ListBatchProcessType type = NewType(context, PatientPaymentsHandler);
                Deposit deposit = new DepositFactory(context).CreateObject();
                deposit.Amount = 25m;
                // The deposit is saved before the batch exists, so the detail added below can
                // point at a stored deposit.
                context.SaveChanges();

                // The returned value is not used, so the batch is looked up by name afterwards;
                // FindFirst relies on "Payments 1" being used only once.
                new BatchProcessCreator().CreateBatchProcess(context, type.ListBatchProcessTypeUid, null, "Payments 1", false);

                BatchProcess batch = new BatchProcessFactory(new ObjectContext()).FindFirst("Name = {0}", "Payments 1");
                Assert.Equal(BatchProcess.Statuss.WaitingForUpload, batch.Status);
                Assert.Null(batch.RunApplicationServer);
                // The detail is added in the context that loaded the batch and points at the
                // deposit through Uid. It is marked selected, which is the state a reset also
                // gives details.
                BatchProcessDetail detail = new BatchProcessDetailFactory(batch.Context).CreateObject();
                detail.BatchProcessUid = batch.BatchProcessUid;
                detail.Uid = deposit.DepositUid;
                detail.Selected = true;
                batch.Context.SaveChanges();

                var factory = new BatchProcessServiceFactory();
                factory.GenerateDetail(PRMServerContext.Current, batch.BatchProcessUid);

                var after = new ObjectContext();
                // The handler writes exactly this XML for a detail it completed; with nothing to
                // allocate, it adds no other content.
                Assert.Equal("<Completed></Completed>", new BatchProcessDetailFactory(after).FindObject(detail.BatchProcessDetailUid).DetailXml);
                BatchProcess completed = new BatchProcessFactory(after).FindObject(batch.BatchProcessUid);
                Assert.Equal(BatchProcess.Statuss.Completed, completed.Status);
                Assert.Null(completed.RunApplicationServer);
                // After the run, neither the batch row nor the service reports a server running
                // the batch.
                Assert.Equal(BatchProcessService.RunningStatuses.None, factory.GetRunningStatus(PRMServerContext.Current, batch.BatchProcessUid));
            }
        }

        // A type whose handler can't be made: the run fails and the batch keeps the error.
        [Fact]
        public void BatchWhoseHandlerIsMissingKeepsTheError()
        {
            using (ServerHost.Start(TextWriter.Null))
            {
                PRMServerContext.Current = new PRMServerContext("127.0.0.1", 8000, "127.0.0.1", "cyviRix", false);
                var context = new ObjectContext();
                // This names no type that exists, so the handler cannot be made.
                ListBatchProcessType type = NewType(context, "FrameworkBO.BatchProcessHandlers.NoSuchHandler, FrameworkBO");
                BatchProcess batch = new BatchProcessCreator().Create(context, type.ListBatchProcessTypeUid, false, "Broken 1", Guid.Empty);
                context.SaveChanges();

                // ThrowsAny accepts any exception type, because only the failure is checked, not
                // its type.
                Assert.ThrowsAny<Exception>(() => new BatchProcessServiceFactory().GenerateDetail(PRMServerContext.Current, batch.BatchProcessUid));
                BatchProcess failed = new BatchProcessFactory(new ObjectContext()).FindObject(batch.BatchProcessUid);
                Assert.False(string.IsNullOrEmpty(failed.Error));
                // Even after the failed run, the batch is not left marked as running on a server.
                Assert.Null(failed.RunApplicationServer);
            }
        }

        // A run batch reset by the batch page: its details are selected again with their results cleared and the batch
        // waits for its run again; deleting it removes the batch with its details.
        [Fact]
        public void ResetClearsTheDetailsResultsAndDeleteRemovesTheBatchWithItsDetails()
        {
            using (ServerHost.Start(TextWriter.Null))
            {
                PRMServerContext.Current = new PRMServerContext("127.0.0.1", 8000, "127.0.0.1", "cyviRix", false);
                var context = new ObjectContext();
                ListBatchProcessType type = NewType(context, PatientPaymentsHandler);
                BatchProcess batch = new BatchProcessCreator().Create(context, type.ListBatchProcessTypeUid, false, "Payments 3", Guid.Empty);
                // The batch is set up as already run: it is Completed, and its detail holds both a
                // result and an error.
                batch.Status = BatchProcess.Statuss.Completed;
                BatchProcessDetail detail = new BatchProcessDetailFactory(context).CreateObject();
                detail.BatchProcessUid = batch.BatchProcessUid;
                detail.DetailXml = "<Completed></Completed>";
                detail.Error = "Deposit not found";
                context.SaveChanges();
                var factory = new BatchProcessServiceFactory();

                factory.ResetBatchProcess(PRMServerContext.Current, batch.BatchProcessUid);

                var reset = new ObjectContext();
                BatchProcessDetail cleared = new BatchProcessDetailFactory(reset).FindObject(detail.BatchProcessDetailUid);
                Assert.True(cleared.Selected);
                Assert.Null(cleared.DetailXml);
                Assert.Null(cleared.Error);
                // Reset clears each detail's result and error, selects it again and sets the batch
                // back to WaitingForUpload.
                Assert.Equal(BatchProcess.Statuss.WaitingForUpload, new BatchProcessFactory(reset).FindObject(batch.BatchProcessUid).Status);

                // Called with an empty uid and a user text, and it removes the batch together with
                // its details.
                factory.DeleteBatchProcess(PRMServerContext.Current, batch.BatchProcessUid, Guid.Empty, "Front desk");

                var deleted = new ObjectContext();
                Assert.Null(new BatchProcessFactory(deleted).FindObject(batch.BatchProcessUid));
                Assert.Empty(new BatchProcessDetailFactory(deleted).Find("BatchProcessUid = {0}", batch.BatchProcessUid));
            }
        }

        // A batch made without parameter text takes its auto-start from its type.
        [Fact]
        public void BatchWithoutParametersIsCreatedWithItsTypesAutoStart()
        {
            using (ServerHost.Start(TextWriter.Null))
            {
                var context = new ObjectContext();
                ListBatchProcessType type = NewType(context, PatientPaymentsHandler);
                // The flag is saved before creation, so the creator reads it from the stored type
                // row.
                type.AutoStartDetail = true;
                context.SaveChanges();

                // No parameter text is passed, so the batch keeps a null Parameters value and
                // takes AutoStartDetail from its type.
                Guid uid = new cyviRix.FrameworkBO.Batch.BatchProcessCreator().CreateBatchProcess(context, type.ListBatchProcessTypeUid, null, "No parameters");

                BatchProcess batch = new BatchProcessFactory(new ObjectContext()).FindObject(uid);
                Assert.Equal("No parameters", batch.Name);
                Assert.True(batch.AutoStartDetail);
                Assert.Null(batch.Parameters);
            }
        }

        /// <summary>
        /// Returns an unsaved type row; the same configuration name is used for every handler the
        /// tests try.
        /// </summary>
        private static ListBatchProcessType NewType(ObjectContext context, string processAqn)
        {
            ListBatchProcessType type = new ListBatchProcessTypeFactory(context).CreateObject();
            type.Name = "Batch type";
            type.ProcessAQN = processAqn;
            type.ConfigurationAQN = "FrameworkBO.BatchProcessHandlers.Configuration, FrameworkBO";
            return type;
        }
    }
}
