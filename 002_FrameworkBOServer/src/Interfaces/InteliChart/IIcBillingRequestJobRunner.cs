namespace FrameworkBO.Server.Interfaces.InteliChart
{
    /// <summary>
    /// The job that works queued portal billing requests (implemented by IcBillingRequestJobRunner).
    /// </summary>
    public interface IIcBillingRequestJobRunner
    {
        void Run(int maxRequestsPerRun);
    }
}
