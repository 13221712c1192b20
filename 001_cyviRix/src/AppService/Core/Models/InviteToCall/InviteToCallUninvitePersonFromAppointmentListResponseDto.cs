/*
 * Uninvite outcome: the person Guid, the appointment Guid list, an IsSuccessful flag and an error
 * message.
 */
using System;
using System.Collections.Generic;

namespace AppService.Core.Models.InviteToCall
{
    public class InviteToCallUninvitePersonFromAppointmentListResponseDto
    {
        public List<Guid> AppointmentUidList { get; set; }
        public string ErrorMessage { get; set; }
        public bool IsSuccessful { get; set; }
        public Guid PersonUid { get; set; }
    }
}
