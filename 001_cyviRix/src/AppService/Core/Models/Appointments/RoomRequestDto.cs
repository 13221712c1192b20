namespace AppService.Core.Models.Appointments
{
    public class RoomRequestDto
    {
        public string RoomType { get; set; }
    }
}
