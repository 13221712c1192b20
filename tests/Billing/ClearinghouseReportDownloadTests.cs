/*
 * Checks that a due job schedule, run once by JobScheduler, downloads claim reports only. The test
 * saves two clearinghouses whose transmission configurations point at an IntegrationHubStandIn,
 * one for claim reports and one for eligibility, plus a schedule that is already due. It creates
 * both mailboxes and queues one inbound report in each, runs the due jobs, and then reads back the
 * job history and the stored TransmissionData. NorsaviaClearinghouse builds each clearinghouse
 * together with a configuration keyed by the same uid.
 */
using System;
using System.IO;
using System.Linq;
using cyviRix.Framework.Utility;
using cyviRix.FrameworkBO.Joblist.Helpers;
using cyviRix.FrameworkBO.Util;
using cyviRix.Prm.BusinessObject;
using FrameworkBO.Host;
using Neo.Core;
using Stubs.IntegrationHub;
using Xunit;

namespace FrameworkBO.Tests.Billing
{
    [Collection("Start")]
    public class ClearinghouseReportDownloadTests
    {
        // The job, run by the start's scheduler from a due schedule, downloads the mailbox of each active claims
        // clearinghouse served by the Norsavia transmitter (its transmission configuration has the clearinghouse's key)
        // into unprocessed TransmissionData; an eligibility clearinghouse's mailbox is left alone.
        [Fact]
        public void DueScheduleDownloadsTheClaimsClearinghousesReportsOnly()
        {
            using (var server = ServerHost.Start(TextWriter.Null))
            using (var vault = new IntegrationHubStandIn().Start())
            {
                var context = new ObjectContext();
                new PracticeSettingsFactory(context).CreateObject(Guid.NewGuid()).Name = "Main Street Clinic";
                TransmissionConfiguration claims = NorsaviaClearinghouse(context, vault, "ClaimReports", false);
                TransmissionConfiguration eligibility = NorsaviaClearinghouse(context, vault, "Eligibility", true);
                JobSchedule schedule = new JobScheduleFactory(context).CreateObject();
                schedule.Name = "Clearinghouse reports";
                // The scheduler gets the job by this assembly-qualified name: the type's full
                // name, then the assembly FrameworkBO.
                schedule.ActionAQN = typeof(NorsaviaAutoReportDownload).FullName + ", FrameworkBO";
                schedule.MethodParams = "";
                // A next run date one minute in the past makes the schedule due on the very next
                // run.
                schedule.NextRunDate = DateTime.Now.AddMinutes(-1);
                schedule.RepeatInterval = 60;
                // The configurations are saved before the mailboxes are created from them.
                context.SaveChanges();
                NorsaviaUtil.SyncCreateMailbox(server.RuntimeContext.DBConnection, context, claims);
                NorsaviaUtil.SyncCreateMailbox(server.RuntimeContext.DBConnection, context, eligibility);
                // Each mailbox is addressed by its client id, which the helper builds as type plus
                // "Mailbox", for example "ClaimReportsMailbox".
                vault.QueueInbound(claims.NorsaviaClientID, "<Report Name=\"999-1\"/>");
                vault.QueueInbound(eligibility.NorsaviaClientID, "<Report Name=\"271-1\"/>");

                // A return of 1 shows that exactly one job ran, the schedule saved above.
                Assert.Equal(1, JobScheduler.RunDueJobs(server.RuntimeContext.DBConnection));

                var after = new ObjectContext();
                Assert.Equal((int)JobScheduler.JobStatus.Completed, new JobHistoryFactory(after).Find("JobScheduleUid = {0}", schedule.JobScheduleUid).Single().Status);
                TransmissionData report = new TransmissionDataFactory(after).Find("TransmissionType = {0}", "ClaimReports").Single();
                // The stored text has a space before "/>", which the queued text lacks. The report
                // is stored in its re-serialized XML form, not as the exact queued string.
                Assert.Equal("<Report Name=\"999-1\" />", report.RawMessage);
                Assert.False(report.MessageProcessed);
                // The eligibility mailbox had a report queued, so an empty result shows that it
                // was skipped, not merely empty.
                Assert.Empty(new TransmissionDataFactory(after).Find("TransmissionType = {0}", "Eligibility"));
            }
        }

        private static TransmissionConfiguration NorsaviaClearinghouse(ObjectContext context, IntegrationHubStandIn vault, string type, bool isEligibility)
        {
            // The clearinghouse gets an explicit new uid, which the configuration below reuses as
            // its own key.
            ListClaimClearingHouse clearingHouse = new ListClaimClearingHouseFactory(context).CreateObject(Guid.NewGuid());
            // The transmitter type and assembly named here are what mark this clearinghouse as
            // served by that transmitter.
            clearingHouse.TransmissionAQN = "EDI837Xmitter.XmissionNorsavia, EDI837Xmitter";
            clearingHouse.IsEligibility = isEligibility;
            TransmissionConfiguration configuration = new TransmissionConfigurationFactory(context).CreateObject(clearingHouse.ClaimClearingHouseUid);
            configuration.TransmissionType = type;
            configuration.NorsaviaClientID = type + "Mailbox";
            configuration.DralanoVaultSyncURL = vault.Url;
            configuration.DralanoVaultURL = vault.Url;
            return configuration;
        }
    }
}
