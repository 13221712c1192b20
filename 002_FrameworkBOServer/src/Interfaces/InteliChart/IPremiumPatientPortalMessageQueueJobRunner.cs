namespace FrameworkBO.Server.Interfaces.InteliChart
{
    /// <summary>
    /// The job that works the portal's queued chart updates (implemented by
    /// PremiumPatientPortalMessageQueueJobRunner).
    /// </summary>
    public interface IPremiumPatientPortalMessageQueueJobRunner
    {
        void Run();
    }
}
