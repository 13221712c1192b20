/*
 * Sends an application Email through SendGrid by building a SendGridMessage and passing it,
 * wrapped in a SendEmailRequest, to the Norsavia-backed transport service. BuildSendGridMessage
 * maps addresses, content and attachments. It then adds unsubscribe group settings, tracking
 * settings and a custom argument carrying the email's tracking uid. Finally it moves inline images
 * out of the HTML into attachments. The custom argument's key name is the same one the response
 * processor's sample returns use.
 */
using System;
using System.Collections.Generic;
using FrameworkBO.Server.Email.Providers.SendGrid.Interfaces;
using FrameworkBO.Server.Email.Providers.SendGrid.Models.Responses;
using cyviRix.FrameworkBO.Services.Email.Interfaces;
using cyviRix.FrameworkBO.Services.Email.Models;
using cyviRix.FrameworkBO.Services.HtmlTransformation.Interfaces;
using SendGrid.Helpers.Mail;
using FrameworkBO.Server.Email.Interfaces;
using FrameworkBO.Server.Email.Providers.SendGrid.Models.Requests;
using FrameworkBO.Util.EmailService;
using SendEmailResponse = cyviRix.FrameworkBO.Services.Email.Providers.SendGrid.Models.Responses.SendEmailResponse;
using EmailAddress = global::SendGrid.Helpers.Mail.EmailAddress;
using IEmailUnsubscribeGroupReferenceIdMapper = FrameworkBO.Server.Email.Interfaces.IEmailUnsubscribeGroupReferenceIdMapper;

namespace FrameworkBO.Server.Email.Providers.SendGrid
{
    using Email = cyviRix.FrameworkBO.Services.Email.Models.Email;
    public class SendGridEmailService : IEmailProviderService
    {
        private readonly ISendGridNorsaviaService _sendGridNorsaviaService;
        private readonly IEmailUnsubscribeGroupReferenceIdMapper _unsubscribeGroupReferenceIdMapper;
        private readonly IHtmlEmbeddedImageExtractor htmlEmbeddedImageExtractor;

        /// <summary>
        /// Custom-argument key for the tracking uid; SendGrid includes custom arguments in its
        /// webhook events.
        /// </summary>
        private const string PRM_EMAIL_TRACKING_KEY = "PrmEmailTrackingUid";

        public SendGridEmailService(ISendGridNorsaviaService sendGridNorsaviaService,
                                    IEmailUnsubscribeGroupReferenceIdMapper unsubscribeGroupReferenceIdMapper , IHtmlEmbeddedImageExtractor  htmlEmbeddedImageExtractor )
        {
            _sendGridNorsaviaService = sendGridNorsaviaService;
            _unsubscribeGroupReferenceIdMapper = unsubscribeGroupReferenceIdMapper;
            this.htmlEmbeddedImageExtractor = htmlEmbeddedImageExtractor;
        }

        public SendEmailResponse Send(Email email)
        {
            // BuildSendGridMessage uses only the mapper passed in here, which is the same instance
            // held in the field.
            var sendGridRequestDto = new SendEmailRequest(BuildSendGridMessage(email, _unsubscribeGroupReferenceIdMapper));
            // Process catches its own exceptions and returns a response object, so callers read
            // the outcome from its Result rather than catching errors.
            var response = _sendGridNorsaviaService.Process<SendEmailResponse>(sendGridRequestDto);
            return response;
        }

        public bool GetIsSetup()
        {
            return _sendGridNorsaviaService.GetIsSetup();
        }

        private SendGridMessage BuildSendGridMessage(Email email, IEmailUnsubscribeGroupReferenceIdMapper emailUnsubscribeGroupReferenceIdMapper)
        {
            // A reference id of 0 means no group, and MarkMessageWithSubscriptionInformation then
            // leaves the message unchanged.
            var unsubscribeGroupId = emailUnsubscribeGroupReferenceIdMapper.GetReferenceId(email.NotificationSendGroup);
            var groupsToDisplay = emailUnsubscribeGroupReferenceIdMapper.GetListOfUnubscribeGroupReferenceIds(email.NotificationSendGroup, email.NotificationSendGroupsForManagement);

            var sendGridMessage = MapEmailToSendGridMessage(email);
            // Subscription info and tracking settings set different properties (Asm and
            // TrackingSettings), so neither step overwrites the other.
            sendGridMessage = MarkMessageWithSubscriptionInformation(sendGridMessage, unsubscribeGroupId, groupsToDisplay);
            sendGridMessage = MarkMessageWithTrackingConfiguration(sendGridMessage);
            // The transport later adds the Norsavia id as a second custom argument beside this
            // one.
            sendGridMessage.AddCustomArg(PRM_EMAIL_TRACKING_KEY, email.PrmEmailTrackingUid.ToString());
            // Runs last so it sees the final HTML. Any attachments it adds are appended to those
            // already mapped from the email.
            ConvertFromEmbeddedImagesToAttachedImages(ref sendGridMessage);

            return sendGridMessage;
        }

        /// <summary>
        /// Asks the extractor to split the HTML into content plus image parts, then attaches each
        /// part with its content id and returns the rewritten HTML. If there are no parts, or the
        /// rewritten HTML is blank, the original contents are returned and nothing is attached.
        /// </summary>
        private string ConvertFromEmbeddedImagesToAttachedImages(ref SendGridMessage msg, string contents)
        {
            var seperated = this.htmlEmbeddedImageExtractor.PartsFromMessage(contents);
            if (seperated?.HtmlAttachments != null && seperated.HtmlAttachments.Count > 0 && !string.IsNullOrWhiteSpace(seperated.HtmlContent))
            {
                foreach (var part in seperated.HtmlAttachments)
                {
                    msg.AddAttachment(part.FileName, part.Base64Content, part.Type, part.Disposition, part.CID);
                }
                return seperated.HtmlContent;
            }
            return contents;
        }

        private void ConvertFromEmbeddedImagesToAttachedImages(ref SendGridMessage msg)
        {
            if (msg == null) { return; }
            // HtmlContent takes precedence, and the Contents list is searched only when
            // HtmlContent is blank.
            if (!string.IsNullOrWhiteSpace(msg.HtmlContent))
            {
                msg.HtmlContent = ConvertFromEmbeddedImagesToAttachedImages(ref msg, msg.HtmlContent);
            }
            else if (msg.Contents?.Count > 0)
            {
                foreach (var content in msg.Contents)
                {
                    // Only the first non-blank entry whose type is exactly "text/html"
                    // (case-sensitive) is converted; the loop stops after it.
                    if (string.Compare(content.Type, "text/html") == 0 && !string.IsNullOrWhiteSpace(content.Value))
                    {
                        content.Value = ConvertFromEmbeddedImagesToAttachedImages(ref msg, content.Value);
                        break;
                    }
                }
            }
        }

        private SendGridMessage MapEmailToSendGridMessage(Email email)
        {
            // Only the sender, subject, both bodies, recipients, attachments and the optional
            // debug footer are mapped.
            var sendGridMessage = new SendGridMessage
            {
                From = new EmailAddress(email.From.Email, email.From.Name),
                Subject = email.Subject,
                HtmlContent = email.HtmlContent,
                PlainTextContent = email.PlainTextContent
            };

            var recipientsList = new List<EmailAddress>();
            // All recipients are added in one call; for example, three addresses give one message
            // with three To entries.
            foreach (var recipient in email.To)
            {
                recipientsList.Add(new EmailAddress(recipient.Email, recipient.Name));
            }
            sendGridMessage.AddTos(recipientsList);

            // A null attachment list leaves the message's attachments unset.
            if (email.Attachments != null)
            {
                MapAttachmentsToSendGridMessage(email, sendGridMessage);
            }

            AddDebugFooterIfImplemented(email, sendGridMessage);

            return sendGridMessage;
        }

        private void MapAttachmentsToSendGridMessage(Email email, SendGridMessage sendGridMessage)
        {
            var attachmentList = new List<Attachment>();

            foreach (var attachment in email.Attachments)
            {

                // Only content, type and filename are carried over; disposition and content id are
                // left unset on mapped attachments.
                var mappedAttachment = new Attachment
                {
                    Content = attachment.Content,
                    Type = attachment.Type,
                    Filename = attachment.Filename
                };

                attachmentList.Add(mappedAttachment);
            }

            // Replaces the message's attachment list outright rather than appending to it.
            sendGridMessage.Attachments = attachmentList;
        }

        private void AddDebugFooterIfImplemented(Email email, SendGridMessage sendGridMessage)
        {
            // The footer is added only when the email carries debug info.
            if (!string.IsNullOrEmpty(email.DebugInfo))
            {
                var sendGridSendText = "Via Norsavia";
                // add readable time to make identifying sends easier in sendgrid
                var sendGridSendTime = DateTime.Now.ToShortTimeString();
                var sendGridEmailDebug = email.DebugInfo;
                //requires plaintext due to html filtering in sendgrid
                var sendGridFooterString = Environment.NewLine + Environment.NewLine + sendGridEmailDebug + Environment.NewLine + sendGridSendTime + Environment.NewLine + sendGridSendText;
                // The HTML footer is the same text with each Environment.NewLine turned into <br>.
                // For example, it begins "<br><br>" followed by the debug info, a <br>, the time,
                // another <br> and "Via Norsavia".
                var sendGridHtmlFooter = sendGridFooterString.Replace(Environment.NewLine, "<br>");
                sendGridMessage.SetFooterSetting(true, sendGridHtmlFooter, sendGridFooterString);
            }
        }


        /// <summary>
        /// Replaces any existing tracking settings, enabling click tracking (including plain text),
        /// open tracking and subscription tracking. The "&lt;% Unsubscribe %&gt;" markers are
        /// SendGrid's placeholder for the unsubscribe link text.
        /// </summary>
        public static SendGridMessage MarkMessageWithTrackingConfiguration(SendGridMessage sendGridMessage)
        {
            sendGridMessage.TrackingSettings = new TrackingSettings
            {
                ClickTracking = new ClickTracking
                {
                    Enable = true,
                    EnableText = true
                },
                OpenTracking = new OpenTracking
                {
                    Enable = true,
                },
                SubscriptionTracking = new SubscriptionTracking
                {
                    Enable = true,
                    Text = "<% Unsubscribe %>",
                    Html = "<br><br><% Unsubscribe %>"
                }
            };

            return sendGridMessage;
        }

        public static SendGridMessage MarkMessageWithSubscriptionInformation(SendGridMessage sendGridMessage, int groupId, List<int> groupsToDisplay)
        {
            // Group id 0 means no group, so no ASM block is attached and groupsToDisplay is
            // ignored.
            if (groupId == 0) { return sendGridMessage; }

            sendGridMessage.Asm = new ASM()
            {
                GroupId = groupId,
                GroupsToDisplay = groupsToDisplay
            };
            return sendGridMessage;
        }
    }
}
