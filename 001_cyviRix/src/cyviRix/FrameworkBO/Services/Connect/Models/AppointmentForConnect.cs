/*
 * Carries one appointment's ids, status flags, start time and person to the Connect partner as a
 * plain settable data holder.
 */
using System;

namespace cyviRix.FrameworkBO.Services.Connect.Models
{
    /// <summary>
    /// An appointment as sent to the patient-engagement (Connect) partner.
    /// </summary>
    public class AppointmentForConnect
    {
        public Guid Id { get; set; }

        public bool IsCanceled { get; set; }

        public bool IsConfirmmed { get; set; }

        public Guid AppointmentTypeId { get; set; }

        public Guid RenderingProviderId { get; set; }

        public Guid ServiceSiteId { get; set; }

        public DateTime StartDateTime { get; set; }

        /// <summary>
        /// The person is a nested object and stays null unless it is set.
        /// </summary>
        public PersonForConnect Person { get; set; }
    }
}
