/*
 * Sends a single email by wrapping it in one Notification and passing it to EmailService.
 * SendEmail runs SendEmailAsync on the thread pool and blocks on its result, so any failure
 * reaches SendEmail callers wrapped in an AggregateException.
 */
using System;
using System.Collections.Generic;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.Util.NotificationService;
using FrameworkBO.Util.NotificationService;
using EmailService = cyviRix.FrameworkBO.Util.NotificationService.EmailService;
using System.Threading.Tasks;
using Neo.Core;

namespace cyviRix.FrameworkBO.WebServices
{
    public class SendGridPassThrough : IEmailSvc
    {
        public bool SendEmail(ObjectContext oc, string mailFrom, string mailTo, string subject, string body, bool isBodyHtml)
        {
                // Blocks the calling thread until the send finishes.
                var result = Task.Run(() => { return SendEmailAsync(oc, mailFrom, mailTo, subject, body, isBodyHtml); });
                return result.Result;
        }
        public async Task<bool> SendEmailAsync(ObjectContext oc, string mailFrom, string mailTo, string subject, string body, bool isBodyHtml)
        {
            try
            {
                List<Notification> notifications = new List<Notification>();
                var notification = new Notification();

                // Only one body field is filled, chosen by isBodyHtml.
                if (isBodyHtml)
                    notification.HtmlContent = body;
                else
                    notification.PlainTextContent = body;


                notification.Email1 = mailTo;
                // The sender address is carried on a new ServiceSite object rather than on the
                // notification itself.
                notification.ServiceSite = new ServiceSite() { FromEmail = mailFrom };
                notification.Subject = subject;

                notifications.Add(notification);

                EmailService es = new EmailService();
                bool isSent = await es.SendNewMessageAsync(oc, notifications, true);
                return isSent;
            }
            catch (Exception e)
            {
                cyviRix.Framework.Util.Logging.LogException(e.Message, e);
                // Rethrows with the original stack trace after logging, so the error is not
                // swallowed.
                throw;
            }
        }
    }
}
