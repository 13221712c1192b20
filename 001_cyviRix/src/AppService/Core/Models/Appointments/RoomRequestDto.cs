/*
 * Room query whose numeric RoomType is null when unset.
 */
namespace AppService.Core.Models.Appointments
{
    public class RoomRequestDto
    {
        public int? RoomType { get; set; }
    }
}
