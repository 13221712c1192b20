/*
 * Builds a MailMessage from the recipients, subject, body and in-memory attachments, then sends it
 * through SmtpClient with SSL and the explicit credentials it is given. Both public entry points
 * go through SendImpl; SendMessage does not use its context and always sends for real.
 * BuildMessage is virtual, so a subclass can inspect or replace the message.
 */
using cyviRix.Framework.Context;
using cyviRix.FrameworkBO.Interfaces;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Mail;

namespace cyviRix.FrameworkBO.Smtp
{
    public class MailMessageHandler : IMailMessageHandler
    {
        // Implementation for the IMailMessageHandler interface
        public void Send(List<string> to, string from, string subject, string body, Dictionary<string, byte[]> attachments, string url, string username, string password, int port, bool isTestActive)
        {
            SendImpl(to, from, subject, body, attachments, url, username, password, port, isTestActive);
        }
        public void SendMessage(DBContext context, List<string> to, string from, string subject, string body, Dictionary<string, byte[]> attachments, string url, string username, string password, int port)
        {
            SendImpl(to, from, subject, body, attachments, url, username, password, port, false);
        }
        private void SendImpl(List<string> to, string from, string subject, string body, Dictionary<string, byte[]> attachments, string url, string username, string password, int port, bool isTestActive)
        {
            MailMessage mailMessage = BuildMessage(to, from, subject, body, attachments);

            // In test mode the message is still built, so a malformed address still throws, but
            // nothing is sent.
            if (isTestActive)
            {
                return;
            }

            try
            {
                using (SmtpClient smtpClient = new SmtpClient(url, port))
                {
                    smtpClient.EnableSsl = true;
                    smtpClient.UseDefaultCredentials = false;
                    smtpClient.Credentials = new NetworkCredential(username, password);
                    smtpClient.Send(mailMessage);
                }
            }
            finally
            {
                // Runs whether Send succeeds or throws, closing each attachment's MemoryStream.
                foreach (Attachment a in mailMessage.Attachments)
                {
                    a.ContentStream.Close();
                }
            }
        }
        // Method used by Unit Tests
        public virtual MailMessage BuildMessage(List<string> to, string from, string subject, string body, Dictionary<string, byte[]> attachments)
        {
            // Each dictionary key becomes an attachment name, and its bytes are wrapped in a
            // MemoryStream. A malformed from or to address throws FormatException from MailAddress
            // or To.Add.
            MailMessage message = new MailMessage();

            message.From = new MailAddress(from);

            to.ForEach(email => {
                message.To.Add(email);
            });
            message.Subject = subject;
            message.Body = body;

            foreach (var attachment in attachments)
            {
                MemoryStream ms = new MemoryStream(attachment.Value);
                Attachment emailAttachment = new Attachment(ms, attachment.Key);
                message.Attachments.Add(emailAttachment);
            }
            return message;
        }
    }
}
