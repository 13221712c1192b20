/*
 * Decides whether a named job may run on a host, and resets the job schedule to run immediately.
 */
using ApplicationServer.Interfaces.Jobs;

namespace FrameworkBO.Server.InteliChart.Interfaces
{
    public interface IIcJobChecker
    {
        bool CanRunJob(IJobHost jobHost, string jobName);
        void ResetJobScheduleRunImmediately();
    }
}
