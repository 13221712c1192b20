/*
 * Turns Notification records into SendGrid mail-send payloads and posts them through the injected
 * INorsaviaUtil. It reports true only when every post returns a success status. There are two
 * paths. In the batched path, notifications are grouped into chunks of 1000 and each chunk becomes
 * one message: subject, sender, content and Async flag come from the chunk's first notification,
 * and there is one personalization per distinct recipient. In the per-notification path, each
 * notification that has an address and content becomes its own message. Every message is
 * serialized to JSON and wrapped in a RequestDto whose headers and URL are read from product
 * parameters through the ObjectContext.
 */
using AppService.Core.Models.NotificationService;
using FrameworkBO.Util.NotificationService;
using FrameworkBO.Util.EmailService;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using Newtonsoft.Json;
using SendGrid;
using SendGrid.Helpers.Mail;
using ApplicationServer.IntegrationTests.NotificationService;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System;
using System.Threading.Tasks;
using cyviRix.Framework.Interfaces;

namespace cyviRix.FrameworkBO.Util.NotificationService
{
    public class EmailService : IEmailService
    {
        /// <summary>
        /// Performs the actual HTTP send for both paths; each built RequestDto goes through it.
        /// </summary>
        private readonly INorsaviaUtil _norsaviaUtilService;
        private const string Test = "TEST";
        /// <summary>
        /// Written to RequestDto.Enviroment on every request built here.
        /// </summary>
        private const string Production = "PROD";

        /// <summary>
        /// Parameterless constructor that supplies a new NorsaviaUtil as the sender.
        /// </summary>
        public EmailService() : this(new NorsaviaUtil())
        {
        }

        /// <summary>
        /// Passed as the third argument to every SendNorsaviaMessage call.
        /// </summary>
        readonly string _sendGridHttpClientCacheKey = "SENDGRID";

        public EmailService(INorsaviaUtil norsaviaUtilService)
        {
            _norsaviaUtilService = norsaviaUtilService;

        }

        /// <summary>
        /// When sendAsList is true, each notification is sent as its own message; otherwise
        /// notifications are batched in chunks of 1000. An empty input produces no chunks and no
        /// posts, and returns true.
        /// </summary>
        public async Task<bool> SendNewMessageAsync(ObjectContext oc, IEnumerable<Notification> notificationDtoList, bool sendAsList)
        {
            RequestDto requestDto = null;
            SendGridMessageAsync sendGridMessage = new SendGridMessageAsync();
            bool success = true;

            // Example: 2500 notifications give chunks of 1000, 1000 and 500, so three messages are
            // posted.
            List<List<Notification>> splitList = SplitList(notificationDtoList);
            if (sendAsList)
            {
                // The chunks computed above are not used on this path.
                bool result = await CreateSendGridMessageList(oc, notificationDtoList);

                return result;
            }

            foreach (List<Notification> notificationList in splitList)
            {
                sendGridMessage = BuildSendGridMessage(notificationList);

                requestDto = BuildRequestDto(oc, sendGridMessage);

                var message = await _norsaviaUtilService.SendNorsaviaMessage(requestDto, oc, _sendGridHttpClientCacheKey);

                // A failed chunk only clears the result; the remaining chunks are still sent.
                if (!message.IsSuccessStatusCode)
                {
                    success = false;
                }
            }

            return success;
        }

        /// <summary>
        /// Builds one message per eligible notification and posts each in turn; any non-success
        /// response makes the result false without stopping the loop.
        /// </summary>
        private async Task<bool> CreateSendGridMessageList(ObjectContext oc, IEnumerable<Notification> notificationDtoList)
        {
            bool success = true;
            IEnumerable<SendGridMessageAsync> sendGridMessageList = BuildSendGridMessagesList(notificationDtoList);

            foreach (SendGridMessageAsync sendGridMessage in sendGridMessageList)
            {
                RequestDto requestDto = BuildRequestDto(oc, sendGridMessage);
                var message = await _norsaviaUtilService.SendNorsaviaMessage(requestDto, oc, _sendGridHttpClientCacheKey);

                if (!message.IsSuccessStatusCode)
                {
                    success = false;
                }
            }

            return success;
        }

        /// <summary>
        /// Builds one message for a whole chunk. Only the recipients come from every notification;
        /// everything else is taken from the first one, so a chunk's notifications are expected to
        /// share subject, sender and content.
        /// </summary>
        private SendGridMessageAsync BuildSendGridMessage(IEnumerable<Notification> notificationDtoList)
        {
            SendGridMessageAsync sendGridMessage = new SendGridMessageAsync();
            List<EmailAddress> emailList = new List<EmailAddress>();

            Notification initialMessageNotification = notificationDtoList.FirstOrDefault();
            SendGridMessage message = new SendGridMessage
            {
                Subject = initialMessageNotification.Subject,
                Contents = new List<Content>()
            };

            // Add email addresses to list
            foreach (Notification notification in notificationDtoList)
            {
                // This condition checks the current notification's addresses, so one without an
                // address adds no recipient while the others in the batch still do.
                if (!string.IsNullOrEmpty(notification.Email1) || !string.IsNullOrEmpty(notification.Email2))
                {
                    if (!string.IsNullOrEmpty(notification.Email1))
                    {
                        // The display name joins first and last name with no separator, e.g. "Ann"
                        // and "Lee" give "AnnLee".
                        emailList.Add(new EmailAddress(notification.Email1, notification.PersonFName + notification.PersonLName));
                    }
                    
                    if (!string.IsNullOrEmpty(notification.Email2))
                    {
                        emailList.Add(new EmailAddress(notification.Email2, notification.PersonFName + notification.PersonLName));
                    }
                }
            }

            //removes any duplicate emails
            emailList = RemoveDuplicateEmails(emailList).ToList();


            // Each address gets its own personalization with a single To entry, so recipients in a
            // chunk are not listed to each other.
            message.Personalizations = CreatePersonalizations(initialMessageNotification, emailList);

            // ?? only replaces null, so an empty FromEmail or FromName is used as is rather than
            // the default.
            message.SetFrom(new EmailAddress(initialMessageNotification.ServiceSite.FromEmail ?? initialMessageNotification.ServiceSite.DefaultFromEmail,
                            initialMessageNotification.ServiceSite.FromName ?? initialMessageNotification.ServiceSite.DefaultFromName));

            // A chunk with neither plain text nor HTML throws. The exception leaves
            // SendNewMessageAsync, so chunks after it are not sent.
            if (initialMessageNotification.PlainTextContent == null && initialMessageNotification.HtmlContent == null)
            {
                throw new Exception();
            }

            if (initialMessageNotification.PlainTextContent != null)
            {
                message.AddContent(MimeType.Text, initialMessageNotification.PlainTextContent);
            }

            if (initialMessageNotification.HtmlContent != null)
            {
                // Non-breaking space characters in the HTML are written as the &nbsp; entity.
                message.AddContent(MimeType.Html, initialMessageNotification.HtmlContent.Replace("\xA0", "&nbsp;"));
            }

            sendGridMessage.SendGridMessage = message;
            // Carried into RequestDto.Async by BuildRequestDto.
            sendGridMessage.Async = initialMessageNotification.Async;

            return sendGridMessage;
        }

        /// <summary>
        /// Builds a message only for notifications that have at least one address and at least one
        /// content part. Others are skipped silently, so the result can be shorter than the input
        /// and no exception is raised.
        /// </summary>
        private IEnumerable<SendGridMessageAsync> BuildSendGridMessagesList(IEnumerable<Notification> notificationDtoList)
        {
            List<SendGridMessageAsync> sendGridMessageAsyncs = new List<SendGridMessageAsync>();
            
            // Add email addresses to list
            foreach (Notification notification in notificationDtoList)
            {
                SendGridMessageAsync sendGridMessage = new SendGridMessageAsync();
                List<EmailAddress> emailList = new List<EmailAddress>();
                SendGridMessage message = new SendGridMessage
                {
                    Subject = notification.Subject,
                    Contents = new List<Content>()
                };

                if (!string.IsNullOrEmpty(notification.Email1) || !string.IsNullOrEmpty(notification.Email2))
                {
                    if (!string.IsNullOrEmpty(notification.Email1))
                    {
                        emailList.Add(new EmailAddress(notification.Email1, notification.PersonFName + notification.PersonLName));
                    }

                    if (!string.IsNullOrEmpty(notification.Email2))
                    {
                        emailList.Add(new EmailAddress(notification.Email2, notification.PersonFName + notification.PersonLName));
                    }

                    //removes any duplicate emails
                    emailList = RemoveDuplicateEmails(emailList).ToList();


                    message.Personalizations = CreatePersonalizations(notification, emailList);

                    message.SetFrom(new EmailAddress(notification.ServiceSite.FromEmail ?? notification.ServiceSite.DefaultFromEmail,
                                    notification.ServiceSite.FromName ?? notification.ServiceSite.DefaultFromName));

                    // Unlike the batched builder, missing content here drops the notification
                    // instead of throwing.
                    if (notification.PlainTextContent != null || notification.HtmlContent != null)
                    {
                        if (notification.PlainTextContent != null)
                        {
                            message.AddContent(MimeType.Text, notification.PlainTextContent);
                        }

                        if (notification.HtmlContent != null)
                        {
                            message.AddContent(MimeType.Html, notification.HtmlContent.Replace("\xA0", "&nbsp;"));
                        }

                        sendGridMessage.SendGridMessage = message;
                        sendGridMessage.Async = notification.Async;
                        sendGridMessageAsyncs.Add(sendGridMessage);
                    }

                }

                
            }
            return sendGridMessageAsyncs;
        }

        

        /// <summary>
        /// The body is the Newtonsoft JSON of the SendGridMessage. Headers and base URL are looked
        /// up again through the ObjectContext for every message, which means three parameter
        /// fetches per request.
        /// </summary>
        private RequestDto BuildRequestDto(ObjectContext oc, SendGridMessageAsync message)
        {
            RequestDto dto = new RequestDto();
            string body;

            body = JsonConvert.SerializeObject(message.SendGridMessage);

            dto.Body = body;
            dto.Async = message.Async;
            dto.Service = "SENDGRID";
            dto.Headers = GetHeaders(oc);
            dto.Method = "POST";
            // "mail/send" is appended with no separator, so the stored base URL needs its trailing
            // slash. If the parameter is missing, the null base URL concatenates to just
            // "mail/send".
            dto.Resource = GetBaseUrl(oc) + "mail/send";
            dto.Enviroment = Production;

            return dto;

        }

        /// <summary>
        /// Returns null for null input. Otherwise Distinct keeps the first of each group of
        /// addresses that EmailComparer treats as equal.
        /// </summary>
        private IEnumerable<EmailAddress> RemoveDuplicateEmails(List<EmailAddress> emailList)
        {
            if(emailList == null)
            {
                return null;
            }

            return emailList.Distinct(new EmailComparer());
        }

        /// <summary>
        /// Produces one personalization per address, each carrying the notification's subject. An
        /// empty address list yields an empty list.
        /// </summary>
        private List<Personalization> CreatePersonalizations(Notification notificationDto, List<EmailAddress> emailList)
        {
            List<Personalization> personalizationList = new List<Personalization>();

            foreach(EmailAddress email in emailList)
            {
                List<EmailAddress> tempEmailList = new List<EmailAddress>();
                tempEmailList.Add(email);

                Personalization personalization = new Personalization();
                personalization.Subject = notificationDto.Subject;
                personalization.Tos = tempEmailList;

                personalizationList.Add(personalization);
            }

            return personalizationList;
        }

        /// <summary>
        /// Builds the Authorization and Content-Type headers from two product parameters. Each
        /// stored string is used verbatim, and a missing parameter leaves that header's value null.
        /// </summary>
        private List<KeyValuePair<string, string>> GetHeaders(ObjectContext oc)
        {
            List<KeyValuePair<string, string>> headers = new List<KeyValuePair<string, string>>();

            var qualifier = Qualifier.Format("ProductParameterUid= {0}", SystemGuid.ProductParameterSendGridAuthorization);
            var fetchSpecification = new FetchSpecification(ObjectContext.EntityMapFactory.GetMap(typeof(ListProductParameter), true)) { Qualifier = qualifier, FetchLimit = 1 };
            var productParameterListBO = (ListProductParameter)oc.GetObject(fetchSpecification);

            var apiKey = productParameterListBO?.StringValue;

            headers.Add(new KeyValuePair<string, string>("Authorization", apiKey));

            qualifier = Qualifier.Format("ProductParameterUid= {0}", SystemGuid.ProductParameterSendGridContentType);
            fetchSpecification = new FetchSpecification(ObjectContext.EntityMapFactory.GetMap(typeof(ListProductParameter), true)) { Qualifier = qualifier, FetchLimit = 1 };
            productParameterListBO = (ListProductParameter)oc.GetObject(fetchSpecification);

            var contentType = productParameterListBO?.StringValue;

            headers.Add(new KeyValuePair<string, string>("Content-Type", contentType));

            return headers;
        }

        /// <summary>
        /// The initial empty string is always overwritten, so this returns null, not "", when the
        /// base-URL parameter is not found.
        /// </summary>
        public string GetBaseUrl(ObjectContext oc)
        {
            string baseUrl = "";

            var qualifier = Qualifier.Format("ProductParameterUid= {0}", SystemGuid.ProductParameterSendGridBaseUrl);
            var fetchSpecification = new FetchSpecification(ObjectContext.EntityMapFactory.GetMap(typeof(ListProductParameter), true)) { Qualifier = qualifier, FetchLimit = 1 };
            var productParameterListBO = (ListProductParameter)oc.GetObject(fetchSpecification);

            baseUrl = productParameterListBO?.StringValue;

            return baseUrl;
        }

        /// <summary>
        /// Splits the notification list by 1000 records.
        /// </summary>
        /// <param name="notificationDtoList">List of notification dtos that contains the specific patient details.</param>
        private List<List<Notification>> SplitList(IEnumerable<Notification> notificationDtoList)
        {
            if(notificationDtoList == null)
            {
                return null;
            }

            // Each item's index divided by 1000 is its chunk number: index 999 lands in chunk 0
            // and index 1000 in chunk 1. GroupBy yields groups in the order of first appearance,
            // so chunks keep input order.
            return notificationDtoList.Select((x, i) => new { Index = i, Value = x })
                                  .GroupBy(x => x.Index / 1000)
                                  .Select(x => x.Select(v => v.Value).ToList())
                                  .ToList();
        }
    }
}
