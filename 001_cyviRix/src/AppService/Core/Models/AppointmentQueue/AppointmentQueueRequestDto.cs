/*
 * Queue query: status, type, calendar and room id lists to filter by, an optional start and end
 * date, sort orders, and a FetchAll flag.
 */
using System;
using System.Collections.Generic;

namespace AppService.Core.Models.AppointmentQueue
{
    public class AppointmentQueueRequestDto
    {
        public List<Guid> AppointmentStatusIds { get; set; }
        public List<Guid> AppointmentTypeIds { get; set; }
        public List<Guid> CalendarIds { get; set; }
        public DateTime? EndDate { get; set; }
        public bool FetchAll { get; set; }
        public List<Guid> RoomIds { get; set; }
        public AppointmentQueueSortOrdersDto SortOrders { get; set; }
        public DateTime? StartDate { get; set; }
    }
}
