namespace AppService.Core.Models.InviteToCall
{
    public class InviteToCallGetAppointmentListByPersonResponseDto
    {
        public object AppointmentUidList { get; set; }
        public string ErrorMessage { get; set; }
        public bool GetSuccess { get; set; }
    }
}
