/*
 * Appointment reason payload. The nullable IsDeleted can tell "not stated" apart from false.
 */
namespace FrameworkBO.Server.InteliChart.Models
{
    public class SaveAppointmentReasonDto : VendorIdBase
    {
        public string VendorAppointmentReasonId { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public bool IsSchedulable { get; set; }
        /// <summary>
        /// Null means the deleted state was not supplied.
        /// </summary>
        public bool? IsDeleted { get; set; }
        public string VendorPracticeId { get; set; }
        public string VendorModifyDate { get; set; }
    }
}
