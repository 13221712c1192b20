/*
 * Uses the concrete endpoint classes from the composition root rather than their contracts. The
 * first test gives the email provider's transmission row no credentials. Reading the provider's
 * block list then throws EmailServiceNotSetupException while the local list is empty, and a status
 * change posted for an address becomes that address's one listed status. The second test writes
 * two statuses for one tracking id straight through IEmailStatusRepository and expects them listed
 * as Sent, then Delivered.
 */
using System;
using System.IO;
using System.Linq;
using cyviRix.Framework.Util;
using cyviRix.FrameworkBO.ClientEndpoints;
using cyviRix.FrameworkBO.Repositories.Interfaces;
using cyviRix.FrameworkBO.Services.Email;
using cyviRix.FrameworkBO.Services.Email.Models;
using cyviRix.Prm.BusinessObject;
using FrameworkBO.Host;
using Neo.Core;
using Xunit;

namespace FrameworkBO.Tests.Messaging
{
    /// <summary>
    /// The client endpoints as a scope of the start's container builds them, on a fresh store: text messaging is not
    /// licensed, the email provider's block list is refused while SendGrid's transmission has no credentials (the
    /// local one is read), and a status change is recorded locally.
    /// </summary>
    [Collection("Start")]
    public class ClientEndpointTests
    {
        [Fact]
        public void EndpointsRefuseWhatIsNotSetUpAndRecordAnEmailStatusChange()
        {
            using (var host = ServerHost.Start(TextWriter.Null))
            using (var scope = new AppServerCompositionRoot())
            {
                var context = new ObjectContext();
                // The row exists under its system id but every credential is left unset, which is
                // what makes the provider source refuse.
                new TransmissionConfigurationFactory(context).CreateObject(SystemGuid.TransmissionConfigurationSendGridUid);
                context.SaveChanges();
                scope.Initialize(host.RuntimeContext.DBConnection);
                // A fresh store holds no licence, so the check returns false. Its argument is null
                // here.
                Assert.False(scope.GetService<SmsClientEndpoint>().IsSMSServiceLicensed(null));

                var email = scope.GetService<EmailClientEndpoint>();
                Assert.Throws<EmailServiceNotSetupException>(() => email.ReadBlockStatusAll(EmailClientEndpoint.BlockStatusSourceEnum.Provider));
                Assert.Empty(email.ReadBlockStatusAll(EmailClientEndpoint.BlockStatusSourceEnum.Local));
                // The enum status is listed back by its name, Dropped. The second argument is a
                // new id.
                email.ProcessEmailStatusChangeRequest(new EmailStatusChangeRequest { EmailAddress = "pat@example.org", Status = EmailStatusEnum.Dropped, Note = "Bounced" }, Guid.NewGuid());
                var status = Assert.Single(email.ReadEmailStatusList("pat@example.org"));
                Assert.Equal("Dropped", status.Status);
            }
        }

        [Fact]
        public void AnEmailsSentStatusIsListedAheadOfItsLaterStatuses()
        {
            using (var host = ServerHost.Start(TextWriter.Null))
            using (var scope = new AppServerCompositionRoot())
            {
                scope.Initialize(host.RuntimeContext.DBConnection);
                var statuses = scope.GetService<IEmailStatusRepository>();
                Guid tracking = Guid.NewGuid();
                // Both rows share one tracking id and address, and the Sent row is dated five
                // minutes before Delivered.
                statuses.CreateEmailStatus(Guid.NewGuid(), tracking, "ann@example.org", "Sent", null, null, Guid.Empty, new DateTime(2024, 5, 1, 10, 0, 0));
                statuses.CreateEmailStatus(Guid.NewGuid(), tracking, "ann@example.org", "Delivered", null, null, Guid.Empty, new DateTime(2024, 5, 1, 10, 5, 0));

                var listed = scope.GetService<EmailClientEndpoint>().ReadEmailStatusList("ann@example.org");

                Assert.Equal(new[] { "Sent", "Delivered" }, listed.Select(s => s.Status));
            }
        }
    }
}
