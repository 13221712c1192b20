using System;
using System.IO;
using System.Linq;
using cyviRix.FrameworkBO.ArchiveNote;
using cyviRix.FrameworkBO.Joblist.Helpers;
using cyviRix.Prm.BusinessObject;
using FrameworkBO.Host;
using Neo.Core;
using Xunit;

namespace FrameworkBO.Tests.Platform
{
    [Collection("Start")]
    public class ArchiveNoteJobSchedulerTests
    {
        // The start's job scheduler runs a due archive schedule: its first run archives nothing and completes; the
        // next asks SQL Server for the notes completed since the first run started (the store refuses the procedure),
        // so that run is recorded as failed with the procedure's name.
        [Fact]
        public void TheSchedulerRunsTheArchiveJobFromItsSchedule()
        {
            using (var server = ServerHost.Start(TextWriter.Null))
            using (var oc = new ObjectContext())
            {
                JobSchedule schedule = new JobScheduleFactory(oc).CreateObject();
                schedule.Name = "Archive notes";
                schedule.ActionAQN = typeof(ArchiveNoteJob).FullName + ", FrameworkBO";
                schedule.MethodParams = "";
                schedule.RunImmediately = true;
                oc.SaveChanges();

                Assert.Equal(1, JobScheduler.RunDueJobs(server.RuntimeContext.DBConnection));
                using (var again = new ObjectContext())
                {
                    new JobScheduleFactory(again).FindObject(schedule.JobScheduleUid).RunImmediately = true;
                    again.SaveChanges();
                }
                Assert.Equal(1, JobScheduler.RunDueJobs(server.RuntimeContext.DBConnection));

                using (var later = new ObjectContext())
                {
                    var runs = new JobHistoryFactory(later).Find("JobScheduleUid = {0}", schedule.JobScheduleUid)
                        .OrderBy(h => h.DateStarted).ToList();
                    Assert.Equal(2, runs.Count);
                    Assert.Equal((int)JobScheduler.JobStatus.Completed, runs[0].Status);
                    Assert.Equal((int)JobScheduler.JobStatus.Failed, runs[1].Status);
                    Assert.Contains("GetCompletedOrWithAddendumVisitsByDate", runs[1].JobInfo);
                }
            }
        }
    }
}
