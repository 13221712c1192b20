/*
 * Groups menu entries under a Text heading; Details starts as an empty list.
 */
namespace AppService.Core.Models.AppointmentQueue
{
    public class ActionMenuDetailsDto
    {
        public System.Collections.Generic.List<ActionMenuDetailDto> Details { get; set; } = new System.Collections.Generic.List<ActionMenuDetailDto>();
        public string Text { get; set; }
    }
}
