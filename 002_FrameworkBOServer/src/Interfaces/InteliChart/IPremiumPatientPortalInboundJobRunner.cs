namespace FrameworkBO.Server.Interfaces.InteliChart
{
    /// <summary>
    /// The job that polls the portal for patient-sent data (implemented by
    /// PremiumPatientPortalInboundJobRunner).
    /// </summary>
    public interface IPremiumPatientPortalInboundJobRunner
    {
        void Run(bool onlyPriority = false);
    }
}
