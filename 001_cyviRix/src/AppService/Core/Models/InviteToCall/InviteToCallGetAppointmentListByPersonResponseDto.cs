/*
 * Appointment list result: Guids in a list that starts empty, a GetSuccess flag and an error
 * message.
 */
using System;
using System.Collections.Generic;

namespace AppService.Core.Models.InviteToCall
{
    public class InviteToCallGetAppointmentListByPersonResponseDto
    {
        public List<Guid> AppointmentUidList { get; set; } = new List<Guid>();
        public string ErrorMessage { get; set; }
        public bool GetSuccess { get; set; }
    }
}
