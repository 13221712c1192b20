using System;
using cyviRix.FrameworkBO.Util.NotificationService;

namespace FrameworkBO.Util.NotificationService
{
    /// <summary>
    /// One person a notification goes to: the contact details the preferred-contacts lookup returns and the
    /// message (subject, text, HTML, sending site) built for that person.
    /// </summary>
    public class Notification
    {
        public Guid PersonUid { get; set; }
        public string PersonFName { get; set; }
        public string PersonMName { get; set; }
        public string PersonLName { get; set; }
        public bool SendSms { get; set; }
        public bool SendEmail { get; set; }
        public string Email1 { get; set; }
        public string Email2 { get; set; }
        public bool AllowEmail1 { get; set; }
        public bool AllowEmail2 { get; set; }
        public string Phone1 { get; set; }
        public string Phone2 { get; set; }
        public string Phone3 { get; set; }
        public string Phone4 { get; set; }
        public bool AllowPhone1 { get; set; }
        public bool AllowPhone2 { get; set; }
        public bool AllowPhone3 { get; set; }
        public bool AllowPhone4 { get; set; }
        public string Subject { get; set; }
        public string PlainTextContent { get; set; }
        public string HtmlContent { get; set; }
        public bool Async { get; set; }
        public ServiceSite ServiceSite { get; set; }
    }
}
