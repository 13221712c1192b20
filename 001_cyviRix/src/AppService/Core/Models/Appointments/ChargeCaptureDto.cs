using System;

namespace AppService.Core.Models.Appointments
{
    /// <summary>
    /// The charge capture of an appointment's patient, as the appointment queue shows it.
    /// </summary>
    public class ChargeCaptureDto
    {
        public Guid Id { get; set; }
        public bool IsSubmitted { get; set; }
    }
}
