using System;
using AppService.Core.Models.FND.VisitCheckout;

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
        public FndCheckoutOrdersPanelDto SortOrders { get; set; }
        public DateTime StartDate { get; set; }
    }
}
