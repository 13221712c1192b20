/*
 * Request to set an appointment's status, both ids passed as strings.
 */
namespace AppService.Core.Models.Appointments
{
    public class AppointmentStatusUpdateRequest
    {
        public string appointmentId { get; set; }
        public string appointmentStatusId { get; set; }
    }
}
