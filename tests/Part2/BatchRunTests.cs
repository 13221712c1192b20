using System;
using System.IO;
using cyviRix.Framework.Context;
using cyviRix.FrameworkBO.BatchProcessHandlers;
using cyviRix.Prm.BusinessObject;
using FrameworkBO.Batch;
using FrameworkBO.Host;
using Neo.Core;
using Xunit;

namespace FrameworkBO.Tests.Part2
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
                context.SaveChanges();

                new BatchProcessCreator().CreateBatchProcess(context, type.ListBatchProcessTypeUid, null, "Payments 1", false);

                BatchProcess batch = new BatchProcessFactory(new ObjectContext()).FindFirst("Name = {0}", "Payments 1");
                Assert.Equal(BatchProcess.Statuss.WaitingForUpload, batch.Status);
                Assert.Null(batch.RunApplicationServer);
                BatchProcessDetail detail = new BatchProcessDetailFactory(batch.Context).CreateObject();
                detail.BatchProcessUid = batch.BatchProcessUid;
                detail.Uid = deposit.DepositUid;
                detail.Selected = true;
                batch.Context.SaveChanges();

                var factory = new BatchProcessServiceFactory();
                factory.GenerateDetail(PRMServerContext.Current, batch.BatchProcessUid);

                var after = new ObjectContext();
                Assert.Equal("<Completed></Completed>", new BatchProcessDetailFactory(after).FindObject(detail.BatchProcessDetailUid).DetailXml);
                BatchProcess completed = new BatchProcessFactory(after).FindObject(batch.BatchProcessUid);
                Assert.Equal(BatchProcess.Statuss.Completed, completed.Status);
                Assert.Null(completed.RunApplicationServer);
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
                ListBatchProcessType type = NewType(context, "FrameworkBO.BatchProcessHandlers.NoSuchHandler, FrameworkBO");
                BatchProcess batch = new BatchProcessCreator().Create(context, type.ListBatchProcessTypeUid, false, "Broken 1", Guid.Empty);
                context.SaveChanges();

                Assert.ThrowsAny<Exception>(() => new BatchProcessServiceFactory().GenerateDetail(PRMServerContext.Current, batch.BatchProcessUid));
                BatchProcess failed = new BatchProcessFactory(new ObjectContext()).FindObject(batch.BatchProcessUid);
                Assert.False(string.IsNullOrEmpty(failed.Error));
                Assert.Null(failed.RunApplicationServer);
            }
        }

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
