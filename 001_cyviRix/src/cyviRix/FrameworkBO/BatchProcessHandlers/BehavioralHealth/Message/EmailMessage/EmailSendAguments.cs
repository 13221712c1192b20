/*
 * Carries the inputs for sending one email: recipients, from address, subject, body, full name and
 * two switches. The constructor creates an empty recipient list so addresses can be added straight
 * away.
 */
using System.Collections.Generic;

namespace cyviRix.FrameworkBO.BatchProcessHandlers.BehavioralHealth.Message.EmailMessage
{
    public class EmailSendAguments
    {
        public EmailSendAguments()
        {
            ToEmailAddresses = new List<string>();
        }
        public List<string> ToEmailAddresses { get; set; }
        public string FromEmailAddress { get; set; }
        public string Message { get; set; }
        public string Subject { get; set; }
        public string FullName { get; set; }
        public bool IsEmailSendingEnabled { get; set; }
        public bool ReturnEmailSendFailTestingOnly { get; set; }
    }
}
