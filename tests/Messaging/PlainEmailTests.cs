/*
 * One test sends the same message twice through ChartAccessUtilities.SendEmailMessageWithAudit.
 * The first send happens before any registration parameters exist and returns false. The second
 * happens after the registration URL, customer name, number and uid are stored, and returns true.
 * The e-mail service records what reached it, so the test checks the customer and message fields
 * of the single mail and expects one audit per attempt.
 */
using System;
using System.IO;
using System.Linq;
using cyviRix.FrameworkBO.Util.ChartAccess;
using cyviRix.Prm.BusinessObject;
using FrameworkBO.Host;
using Neo.Core;
using Stubs.EmailService;
using Xunit;

namespace FrameworkBO.Tests.Messaging
{
    /// <summary>
    /// Plain e-mail: the chart-access utility sends through the e-mail service the factory chooses (EmailSvc by
    /// default), which calls the registration server's EmailService.svc (stand-in) for the database's customer, and
    /// audits the send on the patient; without a registration server the send fails and that is audited.
    /// </summary>
    [Collection("Start")]
    public class PlainEmailTests
    {
        [Fact]
        public void AnEmailGoesToTheRegistrationServersEmailServiceAndIsAuditedOnThePatient()
        {
            using (var server = ServerHost.Start(TextWriter.Null))
            using (var service = new EmailServiceStandIn())
            {
                Guid patientUid = Guid.NewGuid(), userUid = Guid.NewGuid(), customerUid = Guid.NewGuid();
                var utilities = new ChartAccessUtilities();
                // No registration URL is stored yet, so the send returns false but still writes a
                // failure audit on the patient.
                bool unreachable = utilities.SendEmailMessageWithAudit(server.RuntimeContext.DBConnection, "office@clinic.test", "pat@home.test",
                    "Records", "<p>Attached</p>", true, patientUid.ToString(), "Pat Doe", "Records", userUid.ToString());

                var context = new ObjectContext();
                var parameters = new ListProductParameterFactory(context);
                // The three string parameters are created in a loop. The customer uid is stored on
                // its own below, in GuidValue instead of StringValue.
                foreach (var parameter in new[] { ("RegistrationURL", service.Url), ("RegistrationCustomerName", "Clinic"), ("RegistrationCustomerNumber", "C-42") })
                {
                    ListProductParameter row = parameters.CreateObject();
                    row.ParameterName = parameter.Item1;
                    row.StringValue = parameter.Item2;
                }
                ListProductParameter uid = parameters.CreateObject();
                uid.ParameterName = "RegistrationCustomerUid";
                uid.GuidValue = customerUid;
                context.SaveChanges();
                // The arguments are the same as in the first attempt; the true flag ends up as
                // IsBodyHtml.
                bool sent = utilities.SendEmailMessageWithAudit(server.RuntimeContext.DBConnection, "office@clinic.test", "pat@home.test",
                    "Records", "<p>Attached</p>", true, patientUid.ToString(), "Pat Doe", "Records", userUid.ToString());

                Assert.False(unreachable);
                Assert.True(sent);
                // Single holds because the first attempt never reached the service.
                ServiceEmail email = service.Sent.Single();
                Assert.Equal(("Clinic", "C-42", customerUid), (email.CustomerName, email.CustomerNumber, email.CustomerUid));
                // The second argument becomes From and the third becomes To. The message goes out
                // as the StandardEmail kind.
                Assert.Equal(("StandardEmail", "pat@home.test", "office@clinic.test", "Records", true, "<p>Attached</p>"),
                    (email.Kind, email.To, email.From, email.Subject, email.IsBodyHtml, email.Message));
                var audits = new AuditFactory(new ObjectContext()).Find("PatientUid = {0}", patientUid).Select(a => a.Description).ToList();
                // The expected list is the failure text followed by the success text, one for each
                // attempt.
                Assert.Equal(new[] { "Records was not sent to Pat Doe.  Web service failed to send Internet email.  Please contact product support.",
                    "Records Internet email successfully sent to Pat Doe." }, audits);
            }
        }
    }
}
