using System.Collections.Generic;

namespace AppService.Core.Models.AppointmentQueue
{
    /// <summary>
    /// The columns the appointment queue is sorted by, in order.
    /// </summary>
    public class AppointmentQueueSortOrdersDto
    {
        public List<AppointmentQueueSortOrderingDetailDto> SortOrderingsDetails { get; set; }
    }

    public class AppointmentQueueSortOrderingDetailDto
    {
        public bool IsAscending { get; set; }
        public string ParameterValue { get; set; }
    }
}
