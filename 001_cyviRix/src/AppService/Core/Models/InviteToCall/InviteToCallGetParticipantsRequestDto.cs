/*
 * Names, by its Guid, the appointment whose call participants are wanted.
 */
namespace AppService.Core.Models.InviteToCall
{
    public class InviteToCallGetParticipantsRequestDto
    {
        public Guid AppointmentId { get; set; }
    }
}
