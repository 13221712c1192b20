using System;

namespace AppService.Core.Models.DravaTo
{
    public class AppointmentSlot
    {
        public DateTime StartDate { get; set; }
    }
}
