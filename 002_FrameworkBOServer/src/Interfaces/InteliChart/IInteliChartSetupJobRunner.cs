namespace FrameworkBO.Server.Interfaces.InteliChart
{
    /// <summary>
    /// The job that subscribes and unsubscribes the portal's callback feeds (implemented by
    /// InteliChartSetupJobRunner).
    /// </summary>
    public interface IInteliChartSetupJobRunner
    {
        void Run();
    }
}
