/*
 * Appointment payload for the vendor. Start, end and modify dates are all strings. Resource IDs
 * start as an empty list, so they are never null unless replaced.
 */
using System.Collections.Generic;

namespace FrameworkBO.Server.InteliChart.Models
{
    public class SaveAppointmentDto : VendorIdBase
    {
        public string VendorAppointmentId;
        public string StartDate;
        public string EndDate;
        public string VendorPersonId;
        public string VendorProviderId;
        public string VendorLocationId;
        public string VendorPracticeId;
        /// <summary>
        /// Initialized empty, so code can add to it without a null check.
        /// </summary>
        public List<string> VendorAppointmentResourceIds = new List<string>();
        public string VendorAppointmentReasonId;
        public string Comments;
        public bool IsCancelled;
        public string VendorModifyDate;
        public string VendorAppointmentStatusId; // nullable
    }
}
