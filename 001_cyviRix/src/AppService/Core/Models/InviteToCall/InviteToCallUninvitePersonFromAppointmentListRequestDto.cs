/*
 * Asks to remove one person's Guid from every listed appointment. The list defaults to null.
 */
using System;
using System.Collections.Generic;

namespace AppService.Core.Models.InviteToCall
{
    public class InviteToCallUninvitePersonFromAppointmentListRequestDto
    {
        public List<Guid> AppointmentUidList { get; set; }
        public Guid PersonUid { get; set; }
    }
}
