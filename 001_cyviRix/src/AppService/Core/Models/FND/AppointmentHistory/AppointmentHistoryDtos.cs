/*
 * Wraps a list of appointment history entries.
 */
using System.Collections.Generic;

namespace AppService.Core.Models.FND.AppointmentHistory
{
    public class AppointmentHistoryDtos
    {
        public List<AppointmentHistoryDto> AppointmentHistoriesDto { get; set; }
    }
}
