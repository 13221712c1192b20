/*
 * Supplies colour strings through NextColor, with Reset to return the selector to its start.
 */
namespace cyviRix.FrameworkBO.Interfaces.HomeDashboard.ProviderEAndM
{
    public interface IEAndMColorSelector
    {
        string NextColor { get; }
        void Reset();
    }
}
