using System;

namespace cyviRix.FrameworkBO.Services.Connect.Models
{
    /// <summary>
    /// The partner's answer about an appointment, with the raw response body.
    /// </summary>
    public class ConnectAppointmentStatus
    {
        public bool Confirmed { get; set; }

        public bool Canceled { get; set; }

        public string RawResponse { get; set; }
    }
}
