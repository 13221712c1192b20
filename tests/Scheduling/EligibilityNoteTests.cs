using System.IO;
using cyviRix.FrameworkBO.Interfaces.AppointmentQueue;
using FrameworkBO.Host;
using Xunit;

namespace FrameworkBO.Tests.Scheduling
{
    [Collection("Start")]
    public class AppointmentQueueEligibilityNoteTests
    {
        // The queue's eligibility note: active coverage whose member id differs from the payer's subscriber id (case
        // aside) is noted, another payer adds its contact line with the payer type's name, and a blank id counts as a
        // mismatch only beside another payer; matching ids, or coverage that isn't active, give no note.
        [Fact]
        public void ActiveCoverageIsNotedForAMismatchedIdOrAnotherPayer()
        {
            using (var server = ServerHost.Start(TextWriter.Null))
            {
                var notes = server.Container.GetInstance<IAppointmentQueueEligibilityNoteService>();

                string both = notes.GenerateNote(1, "abc123", "XYZ999", "MB");
                Assert.StartsWith("Eligibility Active Coverage", both);
                Assert.Contains("Plan Member ID (ABC123) does not match eligibility Subscriber ID (XYZ999).", both);
                Assert.EndsWith("MB Medicare Part B", both);

                Assert.Contains("Plan Member ID (A1) does not match eligibility Subscriber ID ().", notes.GenerateNote(1, "A1", " ", "MA"));
                Assert.Null(notes.GenerateNote(1, "A1", " ", null));
                Assert.Null(notes.GenerateNote(1, "a1", "A1", null));
                Assert.Null(notes.GenerateNote(2, "abc123", "XYZ999", "MB"));
            }
        }
    }
}
