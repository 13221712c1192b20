/*
 * A flat row holding a practice's name, address, email, phone, id and last-modified date.
 */
using System;

namespace FrameworkBO.Server.InteliChart.Models
{
    public class PracticeSettings_OutOfDate_DTO
    {
        public string Address { get; set; }
        public string Name { get; set; }
        public string Email { get; set; }
        public string Phone { get; set; }
        public DateTime LastModifiedDate { get; set; }
        public Guid PracticeSettingsUid { get; set; }
    }
}
