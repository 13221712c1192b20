/*
 * Books one appointment: person, location, reason and resource given as vendor string IDs, plus a
 * string start date and free-text details.
 */
namespace AppService.Core.Models.InteliChart
{
    public class IcScheduleAppointmentRequestDto
    {
        public string VendorAppointmentForPersonId { get; set; }
        public string VendorLocationId { get; set; }
        public string VendorAppointmentReasonId { get; set; }
        public string VendorAppointmentResourceId { get; set; }
        public string StartDate { get; set; }
        public string Details { get; set; }
    }
}
