/*
 * Carries a list of appointment status Guids.
 */
using System;
using System.Collections.Generic;

namespace AppService.Core.Models.FND.AppointmentHistory
{
    public class AppointmentStatusIdsDto
    {
        public List<Guid> AppointmentStatusIds { get; set; }
    }
}
