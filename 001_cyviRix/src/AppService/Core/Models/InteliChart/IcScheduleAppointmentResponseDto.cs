/*
 * Booking result: an error message, an integer result ID, and the vendor's person and appointment
 * IDs.
 */
namespace AppService.Core.Models.InteliChart
{
    public class IcScheduleAppointmentResponseDto
    {
        public string ErrorMessage { get; set; }
        public int AppointmentRequestResultId { get; set; }
        public string VendorPersonId { get; set; }
        public string VendorAppointmentId { get; set; }
    }
}
