using System;

namespace AppService.Core.Models.InviteToCall
{
    public class InviteToCallUninvitePersonFromAppointmentListResponseDto
    {
        public object AppointmentUidList { get; set; }
        public string ErrorMessage { get; set; }
        public bool IsSuccessful { get; set; }
        public Guid PersonUid { get; set; }
    }
}
