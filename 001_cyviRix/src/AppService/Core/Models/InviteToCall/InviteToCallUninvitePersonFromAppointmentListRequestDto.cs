using System;

namespace AppService.Core.Models.InviteToCall
{
    public class InviteToCallUninvitePersonFromAppointmentListRequestDto
    {
        public object AppointmentUidList { get; set; }
        public Guid PersonUid { get; set; }
    }
}
