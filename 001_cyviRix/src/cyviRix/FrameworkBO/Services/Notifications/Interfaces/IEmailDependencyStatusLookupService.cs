/*
 * Declares a lookup of email dependency statuses. It also declares a step that interrupts
 * statement batches where email notification is inactive, taking a request and returning a
 * response.
 */
using cyviRix.FrameworkBO.Services.Notifications.Models;

namespace cyviRix.FrameworkBO.Services.Notifications.Interfaces
{
    public interface IEmailDependencyStatusLookupService
    {
        EmailDependencyStatusesDto EmailDependencyStatuses();
        InteruptStatementResponse InteruptWhereEmailNotificationInactiveForStatementBatches(
            InteruptStatementRequest interuptStatementRequest);
    }
}
