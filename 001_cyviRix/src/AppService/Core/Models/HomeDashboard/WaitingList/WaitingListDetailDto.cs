/*
 * One waiting list entry: patient identity and contact details, a priority, provider and site
 * names, and an optional appointment with its start time.
 */
using System;

namespace AppService.Core.Models.HomeDashboard.WaitingList
{
    public class WaitingListDetailDto
    {
        public Guid? AppointmentId { get; set; }
        /// <summary>
        /// Typed as object, so this member does not fix what kind of value it holds.
        /// </summary>
        public object GenderInitial { get; set; }
        public string MRN { get; set; }
        public DateTime? PatientDOB { get; set; }
        public Guid? PatientId { get; set; }
        public string PhoneNumber { get; set; }
        public string Priority { get; set; }
        /// <summary>
        /// A string, while the other ids in this type are nullable Guids.
        /// </summary>
        public string ProviderId { get; set; }
        public string RenderingProviderName { get; set; }
        public Guid? ServiceSiteId { get; set; }
        public string ServiceSiteName { get; set; }
        public DateTime? StartDateTime { get; set; }
        public string WaitingListDetailId { get; set; }
    }
}
