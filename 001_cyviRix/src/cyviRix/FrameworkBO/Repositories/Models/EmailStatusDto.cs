/*
 * Records one status entry for a tracked email: recipient address, subject and body extracts,
 * status with extension and note, creation and modification times, and who last modified it.
 */
using System;

namespace cyviRix.FrameworkBO.Repositories.Models
{
    public class EmailStatusDto
    {
        public Guid EmailStatusUid { get; set; }
        public Guid EmailTrackingUid { get; set; }
        public string EmailAddress { get; set; }
        public string SubjectExtract { get; set; }
        public string BodyExtract { get; set; }
        public string Status { get; set; }
        public string StatusExtension { get; set; }
        public string Note { get; set; }
        public DateTime CreatedDate { get; set; }
        public DateTime LastModifiedDate { get; set; }
        public Guid LastModifiedByUid { get; set; }
        public string LastModifiedByName { get; set; }
    }
}
