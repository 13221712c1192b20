namespace FrameworkBO.Server.Interfaces.InteliChart
{
    /// <summary>
    /// The job that works the portal's callbacks and priority tasks (implemented by
    /// PremiumPatientPortalPriorityTaskJobRunner).
    /// </summary>
    public interface IPremiumPatientPortalPriorityTaskJobRunner
    {
        void Run(bool onlyPriority = false);
    }
}
