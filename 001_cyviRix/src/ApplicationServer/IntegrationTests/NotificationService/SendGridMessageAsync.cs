/*
 * Pairs a SendGrid mail message with a boolean Async flag in a plain settable data holder.
 */
using System.Diagnostics.CodeAnalysis;

namespace ApplicationServer.IntegrationTests.NotificationService
{
    public class SendGridMessageAsync
    {
        public SendGrid.Helpers.Mail.SendGridMessage SendGridMessage { get; set; }
        public bool Async { get; set; }
    }
}
