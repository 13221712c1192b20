/*
 * Integration tests that start the server host and a composition root, then initialize the root
 * with the host's database connection before asking it for any service. The first test reports a
 * delivered-email status through the email endpoint. It then polls the database until the patient
 * callback handler's audit row shows up. The second test asks the callback directory for a send
 * group's handler name and checks that the lookup resolves that name to the null handler.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using cyviRix.Framework.Types;
using cyviRix.Framework.Util;
using cyviRix.FrameworkBO.Interfaces.ClientEndpoints;
using cyviRix.FrameworkBO.Services.Email;
using cyviRix.FrameworkBO.Services.Email.Models;
using cyviRix.FrameworkBO.Services.Notifications.Models;
using cyviRix.Prm.BusinessObject;
using FrameworkBO.Host;
using cyviRix.FrameworkBO.Services.Notifications.Interfaces;
using FrameworkBO.Server.Notifications.NotificationEvents.ApplicationEvents;
using FrameworkBO.Server.Notifications.NotificationEvents.Interfaces;
using Neo.Core;
using Xunit;

namespace FrameworkBO.Tests.Messaging
{
    /// <summary>
    /// A delivery event for a patient notification, reported through the email endpoint as a scope of the start's
    /// container builds it: the status is recorded and the event is routed to the callback handler its definition
    /// names, which audits the delivery on the patient.
    /// </summary>
    [Collection("Start")]
    public class NotificationDeliveryEventTests
    {
        [Fact]
        public void DeliveredEventReachesThePatientHandlerWhichAuditsIt()
        {
            using (var host = ServerHost.Start(TextWriter.Null))
            using (var scope = new AppServerCompositionRoot())
            {
                var context = new ObjectContext();
                var person = new PersonFactory(context).CreateObject();
                person.FirstName = "Ann";
                person.LastName = "Lee";
                person.FullName = "Ann Lee";
                // The patient row is saved before the status change is reported, so it is in the
                // database before any handler runs.
                context.SaveChanges();
                scope.Initialize(host.RuntimeContext.DBConnection);
                // The callback arguments carry the patient identity that the handler audits
                // against. Routing depends only on the CallbackAqn in the definition, not on the
                // send group.
                var args = new NotificationEventCallbackArgs { PrmEntityIdentifier = new PrmEntityIdentifier(person.PersonUid, PrmEntityIdentifierType.Patient) };

                scope.GetService<IEmailClientEndpoint>().ProcessEmailStatusChangeRequest(new EmailStatusChangeRequest
                {
                    EmailAddress = "ann@example.org", Status = EmailStatusEnum.Delivered, NotificationSendGroup = NotificationSendGroup.PatientMessage,
                    CallbackDefinition = new EmailTrackingCallbackDefinition { CallbackAqn = PatientNotificationEventCallbackHandler.GetAqnString(), CallbackArgs = args }
                }, Guid.NewGuid());

                // One status change for the address yields exactly one stored row, and its status
                // is read back as the text Delivered.
                Assert.Equal("Delivered", Assert.Single(scope.GetService<IEmailClientEndpoint>().ReadEmailStatusList("ann@example.org")).Status);
                Audit audit = null;
                // The audit is not in place when the endpoint call returns. The loop therefore
                // retries every 100 ms for up to 20 seconds, which is about 200 attempts.
                for (var clock = Stopwatch.StartNew(); audit == null && clock.Elapsed < TimeSpan.FromSeconds(20); Thread.Sleep(100))
                {
                    // Each attempt uses a new ObjectContext so that it reads the database afresh.
                    audit = new AuditFactory(new ObjectContext()).FindFirst("PatientUid = {0}", person.PersonUid);
                }
                Assert.NotNull(audit);
                Assert.Equal("notification", audit.Type);
                // The description is built from the person's full name and the address the status
                // was reported for.
                Assert.Equal("Notification Delivered to Ann Lee at ann@example.org", audit.Description);
            }
        }

        [Fact]
        public void ASendGroupWithoutItsOwnHandlerIsRoutedToTheNullHandler()
        {
            using (var host = ServerHost.Start(TextWriter.Null))
            using (var scope = new AppServerCompositionRoot())
            {
                scope.Initialize(host.RuntimeContext.DBConnection);
                var callbackAqn = scope.GetService<INotificationEventCallbackDirectory>().GetAqn(NotificationSendGroup.PatientMessage);

                // Only the name the directory gives for PatientMessage goes into the definition
                // here, with no explicit handler as in the first test.
                var handler = scope.GetService<INotificationEventLookup>().GetHandler(new NotificationEventCallbackDefinition { CallbackAqn = callbackAqn });

                // PatientMessage has no handler of its own in the directory, so the lookup falls
                // back to the null handler.
                Assert.True(handler.IsNullCallbackHandler);
            }
        }
    }
}
