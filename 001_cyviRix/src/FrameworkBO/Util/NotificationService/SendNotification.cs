using System;
using System.Collections.Generic;

namespace FrameworkBO.Util.NotificationService
{
    /// <summary>
    /// A request to send one message to a set of patients, through their preferred contacts, on behalf
    /// of a service site.
    /// </summary>
    public class SendNotification
    {
        public List<Guid> PatientIds { get; set; }
        public Guid ServiceSiteId { get; set; }
        /// <summary>The template the HTML body is generated from for each patient; Guid.Empty for none.</summary>
        public Guid FormattingTemplateId { get; set; }
        public string PlainTextContent { get; set; }
        public string Subject { get; set; }
    }
}
