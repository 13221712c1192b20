/*
 * Declares a lookup that returns the current SMS dependency statuses as one dto.
 */
using cyviRix.FrameworkBO.Services.Notifications.Models;
using cyviRix.FrameworkBO.Services.Notifications.DependencyStatus.Models;

namespace cyviRix.FrameworkBO.Services.Notifications.Interfaces
{
    public interface ISmsDependencyStatusLookupService
    {
        SmsDependencyStatusesDto SmsDependencyStatuses();
    }
}
