namespace AppService.Core.Models.FND.AppointmentHistory
{
    public class AppointmentStatusIdsDto
    {
        public object AppointmentStatusIds { get; set; }
    }
}
