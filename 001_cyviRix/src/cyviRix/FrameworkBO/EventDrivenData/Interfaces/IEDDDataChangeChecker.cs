namespace cyviRix.FrameworkBO.EventDrivenData.Interfaces
{
    /// <summary>
    /// Checks a data change of one model type for event-driven data; the registry collects every implementation.
    /// </summary>
    public interface IEDDDataChangeChecker<T>
    {
    }
}
