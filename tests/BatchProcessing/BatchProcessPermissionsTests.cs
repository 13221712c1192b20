/*
 * Tests what BatchProcessPermissions reports about the test database, the customer number and the
 * sending channels, based on product-parameter rows. Each query gets a new ObjectContext, so it
 * reads the rows as they are saved at that moment.
 */
using System;
using System.IO;
using cyviRix.FrameworkBO.BatchProcessHandlers;
using cyviRix.Prm.BusinessObject;
using FrameworkBO.Host;
using Neo.Core;
using Xunit;

namespace FrameworkBO.Tests.BatchProcessing
{
    /// <summary>
    /// A batch may send email and text messages on a production database; on a test database only when the
    /// test-system switch of that channel is on. The customer number "test" counts as the test customer.
    /// </summary>
    [Collection("Start")]
    public class BatchProcessPermissionsTests
    {
        [Fact]
        public void TestDatabaseSendsOnlyOnTheChannelsSwitchedOnForTestSystems()
        {
            using (ServerHost.Start(TextWriter.Null))
            {
                // The same permissions object is used before and after the rows are added, so its
                // answers are read on each call rather than fixed when it is created.
                var permissions = new BatchProcessPermissionsFactory().GetPermissionsForBatchProcessType(SystemGuid.StatementsBatchProcessTypeUid);
                // With no parameter rows, email sending is on and the database does not count as a
                // test customer.
                Assert.True(permissions.IsEmailSendingEnabled(new ObjectContext()));
                Assert.False(permissions.IsTestCustomer(new ObjectContext()));

                var context = new ObjectContext();
                var parameters = new ListProductParameterFactory(context);
                var license = parameters.CreateObject();
                license.ParameterName = "RegistrationCustomerLicense";
                license.BoolValue = true;
                var customer = parameters.CreateObject();
                customer.ParameterName = "RegistrationCustomerNumber";
                customer.StringValue = "Test";
                // This row is created under a fixed uid and set to true. With it saved, email
                // stays on while text messages stay off.
                parameters.CreateObject(Guid.Parse("A1490363-5E84-47BF-90A6-1651FE805A34")).BoolValue = true;
                context.SaveChanges();

                // Only after the license and customer-number rows are saved does the database
                // count as a test database.
                Assert.True(permissions.IsTestDatabase(new ObjectContext()));
                Assert.True(permissions.IsEmailSendingEnabled(new ObjectContext()));
                Assert.False(permissions.IsTextMessageSendingEnabled(new ObjectContext()));
                // The row stores "Test", yet the value read back equals TestCustomerNumber.
                Assert.Equal(BatchProcessPermissions.TestCustomerNumber, permissions.GetCustomerNumber(new ObjectContext()));
                Assert.True(permissions.IsTestCustomer(new ObjectContext()));
            }
        }

        [Fact]
        public void ACustomerNumberRowWithoutAValueIsNoTestCustomer()
        {
            using (ServerHost.Start(TextWriter.Null))
            {
                var context = new ObjectContext();
                // This row has a name but no StringValue, so the customer number reads as null and
                // no test customer is found.
                new ListProductParameterFactory(context).CreateObject().ParameterName = "RegistrationCustomerNumber";
                context.SaveChanges();

                var permissions = new BatchProcessPermissionsFactory().GetPermissionsForBatchProcessType(SystemGuid.StatementsBatchProcessTypeUid);
                Assert.Null(permissions.GetCustomerNumber(new ObjectContext()));
                Assert.False(permissions.IsTestCustomer(new ObjectContext()));
            }
        }
    }
}
