/*
 * JSON reply shape from the notification service; Notifications defaults to an empty list.
 */
using System.Collections.Generic;

namespace FrameworkBO.Server.SystemStatus
{
    public class GetByTypeQueryResult
    {
        public IEnumerable<NotificationsDto> Notifications { get; set; } = new List<NotificationsDto>();
    }
}
