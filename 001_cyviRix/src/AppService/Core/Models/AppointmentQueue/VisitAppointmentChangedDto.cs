namespace AppService.Core.Models.AppointmentQueue
{
    public class VisitAppointmentChangedDto
    {
        public string AppointmentId { get; set; }
    }
}
