/*
 * Schedulable resource payload, linked to locations and reasons by vendor ID arrays that start out
 * null.
 */
namespace FrameworkBO.Server.InteliChart.Models
{
    public class SaveAppointmentResourceDto : VendorIdBase
    {
        public string VendorAppointmentResourceId { get; set; }
        public string VendorUserId { get; set; }
        /// <summary>
        /// Defaults to the string "1" unless the sender sets another value.
        /// </summary>
        public string AppointmentResourceType { get; set; } = "1";
        public string Name { get; set; }
        public string[] VendorLocationIds { get; set; }
        public string[] VendorReasonIds { get; set; }
        public bool IsSchedulable { get; set; }
        public string VendorPracticeId { get; set; }
        public string VendorModifyDate { get; set; }
    }
}
