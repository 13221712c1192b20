/*
 * One appointment history entry, reduced to its status and display color.
 */
namespace AppService.Core.Models.FND.AppointmentHistory
{
    public class AppointmentHistoryDto
    {
        public string Color { get; set; }
        public string Status { get; set; }
    }
}
