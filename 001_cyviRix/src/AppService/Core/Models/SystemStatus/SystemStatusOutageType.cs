/*
 * Five outage levels; ApplicationIsAvailable is zero and therefore the default.
 */
namespace AppService.Core.Models.SystemStatus
{
    public enum SystemStatusOutageType
    {
        ApplicationIsAvailable,
        ApplicationIsDown,
        Caution,
        Ignore,
        NoNotifications
    }
}
