/*
 * Tracks whether data has changed, been read, or is stable; DataChanged is 0.
 */
namespace AppService.Core.Models.EventDrivenData
{
    public enum EDDDataStates
    {
        DataChanged,
        DataIsRead,
        DataIsStable
    }
}
