namespace AppService.Core.Models.AppointmentQueue
{
    public class ActionMenuDetailsDto
    {
        public object Details { get; set; }
        public string Text { get; set; }
    }
}
