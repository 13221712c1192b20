/*
 * One appointment slot, holding only its start date as a string.
 */
namespace AppService.Core.Models.DravaTo
{
    public class AppointmentSlot
    {
        public string StartDate { get; set; }
    }
}
