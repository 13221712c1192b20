/*
 * Checks MailMessageHandler on its own, without the container or a mail server. BuildMessage
 * returns a disposable message whose sender, ordered recipients, body and named attachments match
 * its inputs. Send with the last flag true builds the message but sends nothing. Attachment bytes
 * are copied out of the attachment's stream and compared with the input array.
 */
using System.Collections.Generic;
using System.IO;
using cyviRix.FrameworkBO.Smtp;
using Xunit;

namespace FrameworkBO.Tests.Messaging
{
    public class MailMessageTests
    {
        [Fact]
        public void MessageCarriesRecipientsBodyAndNamedAttachmentsAndTestModeSendsNothing()
        {
            var handler = new MailMessageHandler();
            // The dictionary key becomes the attachment's Name and the value its content.
            var attachments = new Dictionary<string, byte[]> { { "statement.pdf", new byte[] { 37, 80, 68, 70 } } };

            // The using disposes the message and with it the attachment streams read below.
            using (var message = handler.BuildMessage(new List<string> { "pat@example.org", "guardian@example.org" }, "office@example.org", "Statement", "Your statement is attached.", attachments))
            {
                Assert.Equal("office@example.org", message.From.Address);
                // The recipients keep the order of the input list.
                Assert.Equal(new[] { "pat@example.org", "guardian@example.org" }, new[] { message.To[0].Address, message.To[1].Address });
                Assert.Equal("Your statement is attached.", message.Body);
                Assert.Equal("statement.pdf", message.Attachments[0].Name);
                var copy = new MemoryStream();
                message.Attachments[0].ContentStream.CopyTo(copy);
                Assert.Equal(attachments["statement.pdf"], copy.ToArray());
            }

            // Test mode builds the message (a bad address still throws) but sends nothing: no server is named here.
            handler.Send(new List<string> { "pat@example.org" }, "office@example.org", "s", "b", new Dictionary<string, byte[]>(), null, null, null, 0, true);
            // The bad address throws FormatException even in test mode, so the addresses are
            // parsed before the test-mode flag stops the send.
            Assert.Throws<System.FormatException>(() => handler.Send(new List<string> { "not an address" }, "office@example.org", "s", "b", new Dictionary<string, byte[]>(), null, null, null, 0, true));
        }
    }
}
