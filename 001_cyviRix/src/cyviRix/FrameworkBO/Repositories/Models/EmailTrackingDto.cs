/*
 * Describes one tracked email: its key, the ListenerAqn and ListenerArgs strings, subject and body
 * extracts, request content, recipient name and address, and last change time.
 */
using System;

namespace cyviRix.FrameworkBO.Repositories.Models
{
    public class EmailTrackingDto
    {
        public Guid EmailTrackingUid { get; set; }
        public string ListenerAqn { get; set; }
        public string ListenerArgs { get; set; }
        public string SubjectExtract { get; set; }
        public string BodyExtract { get; set; }
        public string RequestContent { get; set; }
        public string EmailName { get; set; }
        public string EmailAddress { get; set; }
        public DateTime LastModifiedDate { get; set; }
    }
}
