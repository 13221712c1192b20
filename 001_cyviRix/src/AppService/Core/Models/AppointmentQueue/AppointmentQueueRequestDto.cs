using System;

namespace AppService.Core.Models.AppointmentQueue
{
    public class AppointmentQueueRequestDto
    {
        public object AppointmentStatusIds { get; set; }
        public object AppointmentTypeIds { get; set; }
        public object CalendarIds { get; set; }
        public DateTime EndDate { get; set; }
        public bool FetchAll { get; set; }
        public object RoomIds { get; set; }
        public object SortOrders { get; set; }
        public DateTime StartDate { get; set; }
    }
}
