namespace AppService.Core.Models.InviteToCall
{
    public class InviteToCallGetParticipantsRequestDto
    {
        public string AppointmentId { get; set; }
    }
}
