namespace FrameworkBO.Server.Interfaces.InteliChart
{
    /// <summary>
    /// The scheduled push of out-of-date data to the portal (implemented by InteliChartJobRunner).
    /// </summary>
    public interface IInteliChartJobRunner
    {
        void Run(bool onlyPriority = false);
    }
}
