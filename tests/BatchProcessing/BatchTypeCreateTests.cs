using System;
using System.IO;
using cyviRix.Framework.Util;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.Prm.BusinessObject;
using FrameworkBO.Host;
using Neo.Core;
using Xunit;

namespace FrameworkBO.Tests.BatchProcessing
{
    /// <summary>
    /// Batch processes, through the server's batch service from the start's container: a new batch may be
    /// made only of a known type that names both its handler and its configuration and whose handler makes details.
    /// </summary>
    [Collection("Start")]
    public class BatchTypeCreateTests
    {
        [Fact]
        public void ANewBatchNeedsAKnownTypeWithHandlerConfigurationAndDetails()
        {
            using (var server = ServerHost.Start(TextWriter.Null))
            using (var scope = new AppServerCompositionRoot())
            {
                scope.Initialize(server.RuntimeContext.DBConnection);
                var context = new ObjectContext();
                Func<string, ListBatchProcessType> type = configuration =>
                {
                    var made = new ListBatchProcessTypeFactory(context).CreateObject();
                    made.ProcessAQN = "FrameworkBO.BatchProcessHandlers.PatientPayments.ApplyPatientPayments, FrameworkBO";
                    made.ConfigurationAQN = configuration;
                    return made;
                };
                var payments = type("FrameworkBO.BatchProcessHandlers.Configuration, FrameworkBO");
                var unconfigured = type(null);
                context.SaveChanges();

                var batches = scope.GetService<IBatchProcessingService>();
                Assert.True(batches.CanCreateNew(server.RuntimeContext.DBConnection, payments.ListBatchProcessTypeUid));
                Assert.False(batches.CanCreateNew(server.RuntimeContext.DBConnection, unconfigured.ListBatchProcessTypeUid));
                Assert.False(batches.CanCreateNew(server.RuntimeContext.DBConnection, Guid.NewGuid()));
            }
        }
    }
}
