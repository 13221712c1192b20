/*
 * Turns notification records into SendGrid mail/send requests, hands each one to the injected
 * utility service for delivery, and reports whether every response succeeded. SendNewMessageAsync
 * is the entry point and picks one of two message shapes. In list mode each record becomes its own
 * message. Otherwise the records are cut into chunks of at most 1000, and each chunk becomes one
 * message whose subject, sender and body come from the chunk's first record and whose recipients
 * come from all its records. Both paths dedupe addresses, give each address its own
 * personalization, and wrap the serialized message in a RequestDto whose headers and base URL are
 * read from product parameters through the caller's ObjectContext.
 */
namespace FrameworkBO.Util.NotificationService
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Net.Http;
    using System.Threading.Tasks;
    using ApplicationServer.IntegrationTests.NotificationService;
    using FrameworkBO.Util.EmailService;
    using cyviRix.Framework.Interfaces;
    using cyviRix.FrameworkBO.Interfaces;
    using cyviRix.FrameworkBO.Util;
    using cyviRix.Prm.BusinessObject;
    using global::Neo.Core;
    using Newtonsoft.Json;
    using SendGrid;
    using SendGrid.Helpers.Mail;
    using AppService.Core.Models.NotificationService;

    public class EmailService : IEmailService
    {

        /// <summary>
        /// Performs the HTTP delivery: every request built in this class goes out through its
        /// SendNorsaviaMessage.
        /// </summary>
        private readonly INorsaviaUtil _norsaviaUtilService;
        private const string Test = "TEST";
        private const string Production = "PROD";

        /// <summary>
        /// The parameterless constructor wires in a new NorsaviaUtil, and the other constructor
        /// lets callers supply their own implementation.
        /// </summary>
        public EmailService() : this(new NorsaviaUtil()) { }

        /// <summary>
        /// Passed unchanged as the third argument of every SendNorsaviaMessage call on both send
        /// paths.
        /// </summary>
        private readonly string _sendGridHttpClientCacheKey = "SENDGRID";
        public EmailService(INorsaviaUtil norsaviaUtilService)
        {
            _norsaviaUtilService = norsaviaUtilService;
        }

        /// <summary>
        /// Returns true only when every response had a success status, which includes the case
        /// where nothing was sent at all.
        /// </summary>
        public async Task<bool> SendNewMessageAsync(ObjectContext oc, IEnumerable<Notification> notificationDtoList, bool sendAsList)
        {
            RequestDto request = null;
            var message = new SendGridMessageAsync();
            bool success = true;
            var splitList = SplitList(notificationDtoList);

            // List mode sends one message per notification record through
            // CreateSendGridMessageList, and the chunks are not used.
            if (sendAsList)
            {
                bool sendGridMessageIsSent = await CreateSendGridMessageList(oc, notificationDtoList);
                return sendGridMessageIsSent;
            }

            // For 2500 records SplitList yields chunks of 1000, 1000 and 500, so three requests
            // are sent. An empty input yields no chunks, and the method returns true.
            foreach(List<Notification> l in splitList)
            {
                message = BuildSendGridMessage(l);
                request = BuildRequestDto(oc, message);

                HttpResponseMessage result = await _norsaviaUtilService.SendNorsaviaMessage(request, oc, _sendGridHttpClientCacheKey);

                // A non-success status only clears the flag, so the loop goes on and later chunks
                // are still sent.
                if (!result.IsSuccessStatusCode)
                {
                    success = false;
                }
            }

            return success;

        }

        private async Task<bool> CreateSendGridMessageList(ObjectContext oc, IEnumerable<Notification> notificationDtoList)
        {
            bool success = true;
            // Records with no address or no content are left out of this list, so they are neither
            // sent nor counted as failures.
            IEnumerable<SendGridMessageAsync> sendGridMessages = BuildSendGridMessagesList(notificationDtoList);

            foreach(SendGridMessageAsync message in sendGridMessages)
            {
                RequestDto request = BuildRequestDto(oc, message);

                // Uses the same send call and status check as the chunk path, with one request per
                // remaining record.
                HttpResponseMessage result = await _norsaviaUtilService.SendNorsaviaMessage(request, oc, _sendGridHttpClientCacheKey);
                if (!result.IsSuccessStatusCode)
                {
                    success = false;
                }
            }

            return success;
        }

        //For Old API
        private SendGridMessageAsync BuildSendGridMessage(IEnumerable<Notification> notificationDtoList)
        {
            // Subject, sender, body and the Async flag are taken only from the first record, while
            // recipients come from every record in the chunk. Chunks from SplitList are never
            // empty, so firstRecord is set when this is called from there.
            var message = new SendGridMessageAsync();
            var toList = new List<EmailAddress>();

            Notification firstRecord = notificationDtoList.FirstOrDefault();

            var sendGridMessage = new SendGridMessage()
            {
                Subject = firstRecord.Subject
                ,Contents = new List<Content>()
            };

            foreach (Notification notificationDto in notificationDtoList)
            {
                // The check reads the current record, so a record with no address adds no
                // recipient while the other records in the chunk still do.
                if (!string.IsNullOrEmpty(notificationDto.Email1) || !string.IsNullOrEmpty(notificationDto.Email2)) //silentcall
                {
                    if (!string.IsNullOrEmpty(notificationDto.Email1))
                    {
                        // The display name is PersonFName and PersonLName concatenated as they
                        // stand.
                        toList.Add(new EmailAddress(notificationDto.Email1, notificationDto.PersonFName + notificationDto.PersonLName));
                    }
                    if (!string.IsNullOrEmpty(notificationDto.Email2))
                    {
                        toList.Add(new EmailAddress(notificationDto.Email2, notificationDto.PersonFName + notificationDto.PersonLName));
                    }
                }
            }

            // Duplicates are judged by EmailComparer, whether they come from Email1 and Email2 of
            // one record or from different records in the chunk.
            toList = RemoveDuplicateEmails(toList).ToList();
            // Each remaining address gets a personalization of its own, so each recipient is
            // listed in a separate personalization rather than in one shared To list.
            sendGridMessage.Personalizations = CreatePersonalizations(firstRecord, toList);
            //from
            sendGridMessage.SetFrom(new EmailAddress((firstRecord.ServiceSite.FromEmail ?? firstRecord.ServiceSite.DefaultFromEmail), (firstRecord.ServiceSite.FromName ?? firstRecord.ServiceSite.DefaultFromName)));
            //content
            if (firstRecord.PlainTextContent == null && firstRecord.HtmlContent == null)
            {
                // If the first record has neither plain-text nor HTML content, the whole call
                // aborts with this exception, and any earlier chunks have already been sent by
                // then.
                throw new Exception();
            }
            // When both bodies are present, both are added, with plain text first.
            if (firstRecord.PlainTextContent != null)
            {
                sendGridMessage.AddContent(MimeType.Text, firstRecord.PlainTextContent);
            }
            if (firstRecord.HtmlContent != null)
            {
                // Non-breaking space characters in the HTML are replaced with the &nbsp; entity
                // before the message is serialized to JSON.
                sendGridMessage.AddContent(MimeType.Html, firstRecord.HtmlContent.Replace("\u00A0", "&nbsp;"));
            }

            message.SendGridMessage = sendGridMessage;
            // The Async flag travels with the message and is copied onto the RequestDto in
            // BuildRequestDto.
            message.Async = firstRecord.Async;
            return message;
        }

        //For New API
        private IEnumerable<SendGridMessageAsync> BuildSendGridMessagesList(IEnumerable<Notification> notificationDtoList)
        {
            // Each record gets its own subject, sender, body and Async flag, unlike the chunk
            // path, where the first record supplies these for all.
            List<SendGridMessageAsync> messages = new List<SendGridMessageAsync>();

            foreach(Notification notificationDto in notificationDtoList)
            {
                var message = new SendGridMessageAsync();
                var toList = new List<EmailAddress>();

                var sendGridMessage = new SendGridMessage()
                {
                    Subject = notificationDto.Subject
                    , Contents = new List<Content>()
                };

                // A record with no address produces no message at all.
                if (!string.IsNullOrEmpty(notificationDto.Email1) || !string.IsNullOrEmpty(notificationDto.Email2)) //silentcall
                {
                    if (!string.IsNullOrEmpty(notificationDto.Email1))
                    {
                        toList.Add(new EmailAddress(notificationDto.Email1, notificationDto.PersonFName + notificationDto.PersonLName));
                    }
                    if (!string.IsNullOrEmpty(notificationDto.Email2))
                    {
                        toList.Add(new EmailAddress(notificationDto.Email2, notificationDto.PersonFName + notificationDto.PersonLName));
                    }

                    // This dedupe can only collapse a record's own Email1 and Email2 when
                    // EmailComparer treats them as equal.
                    toList = RemoveDuplicateEmails(toList).ToList();
                    sendGridMessage.Personalizations = CreatePersonalizations(notificationDto, toList);
                    //from
                    sendGridMessage.SetFrom(new EmailAddress(notificationDto.ServiceSite.FromEmail ?? notificationDto.ServiceSite.DefaultFromEmail, notificationDto.ServiceSite.FromName ?? notificationDto.ServiceSite.DefaultFromName));
                    //content
                    if (notificationDto.PlainTextContent != null || notificationDto.HtmlContent != null)
                    {

                        // A record lacking both bodies is dropped here rather than throwing as the
                        // chunk path does.
                        if (notificationDto.PlainTextContent != null)
                        {
                            sendGridMessage.AddContent(MimeType.Text, notificationDto.PlainTextContent);
                        }
                        if (notificationDto.HtmlContent != null)
                        {
                            sendGridMessage.AddContent(MimeType.Html, notificationDto.HtmlContent.Replace("\u00A0", "&nbsp;"));
                        }

                        message.SendGridMessage = sendGridMessage;
                        message.Async = notificationDto.Async;
                        messages.Add(message);
                    }
                }
            }

            return messages;
        }

        /// <summary>
        /// The JSON-serialized SendGridMessage becomes the body. Headers and the base URL are
        /// fetched from product parameters on every call, so each request costs three lookups
        /// through the ObjectContext.
        /// </summary>
        private RequestDto BuildRequestDto(ObjectContext oc, SendGridMessageAsync message)
        { 
                RequestDto requestDto = new RequestDto();
                requestDto.Body = JsonConvert.SerializeObject(message.SendGridMessage);
                requestDto.Async = message.Async;
                requestDto.Service = "SENDGRID";
                requestDto.Headers = GetHeaders(oc);
                requestDto.Method = "POST";
                // The base URL is joined to "mail/send" with nothing in between, so the stored
                // value has to end with a path separator. If the parameter is missing, the null
                // base leaves just "mail/send".
                requestDto.Resource = GetBaseUrl(oc) + "mail/send"; 
                // Every request is marked with the Production value.
                requestDto.Enviroment = Production;
                return requestDto;
        }

        private IEnumerable<EmailAddress> RemoveDuplicateEmails(List<EmailAddress> emailList)
        {
            // Null input comes back as null. The callers in this class always pass a list they
            // have just built.
            if (emailList == null)
            {
                return default(List<EmailAddress>);
            }

            return emailList.Distinct(new EmailComparer());
        }

        /// <summary>
        /// Creates one Personalization per address, each repeating the notification's subject.
        /// Three addresses give three personalizations with one To entry each, and an empty address
        /// list gives an empty list.
        /// </summary>
        private List<Personalization> CreatePersonalizations(Notification notificationDto, List<EmailAddress> emailList)
        {
            List<Personalization> personalizations = new List<Personalization>();

            foreach (EmailAddress email in emailList)
            {
                var emailAddresses = new List<EmailAddress>();
                emailAddresses.Add(email);
                var personalization = new Personalization
                {
                    Subject = notificationDto.Subject,
                    Tos = emailAddresses
                };

                personalizations.Add(personalization);
            }

            return personalizations;
        }

        private List<KeyValuePair<string, string>> GetHeaders(ObjectContext oc)
        {
            var headers = new List<KeyValuePair<string, string>>();

            // The Authorization and Content-Type values are stored as product parameters keyed by
            // system GUIDs, and each is fetched with a limit of one row.
            Qualifier qualifier = Qualifier.Format("ProductParameterUid= {0}", SystemGuid.ProductParameterSendGridAuthorization);
            FetchSpecification fspec = new FetchSpecification(ObjectContext.EntityMapFactory.GetMap(typeof(ListProductParameter), true)) { Qualifier = qualifier, FetchLimit = 1 };
            ListProductParameter productParameter = (ListProductParameter)oc.GetObject((IFetchSpecification)fspec);
            // If the lookup finds nothing, the header is still added, with a null value.
            headers.Add(new KeyValuePair<string, string>("Authorization", productParameter?.StringValue));

            qualifier = Qualifier.Format("ProductParameterUid= {0}", SystemGuid.ProductParameterSendGridContentType);
            fspec = new FetchSpecification(ObjectContext.EntityMapFactory.GetMap(typeof(ListProductParameter), true)) { Qualifier = qualifier, FetchLimit = 1 };
            productParameter = (ListProductParameter)oc.GetObject((IFetchSpecification)fspec);
            headers.Add(new KeyValuePair<string, string>("Content-Type", productParameter?.StringValue));

            return headers;
        }

        /// <summary>
        /// Reads the base URL from its product parameter and returns null when no parameter is
        /// found, because productParameter?.StringValue then yields null.
        /// </summary>
        public string GetBaseUrl(ObjectContext oc)
        {
            string baseUrl = "";
            Qualifier qualifier = Qualifier.Format("ProductParameterUid= {0}", SystemGuid.ProductParameterSendGridBaseUrl);
            FetchSpecification fspec = new FetchSpecification(ObjectContext.EntityMapFactory.GetMap(typeof(ListProductParameter), true)) { Qualifier = qualifier, FetchLimit = 1 };
            ListProductParameter productParameter = (ListProductParameter)oc.GetObject((IFetchSpecification)fspec);
            baseUrl = productParameter?.StringValue;
            return baseUrl;
        }

        /// <summary>
        /// Null input returns null rather than an empty list.
        /// </summary>
        private List<List<Notification>> SplitList(IEnumerable<Notification> notificationDtoList)
        {
            if (notificationDtoList == null)
            {
                return default(List<List<Notification>>);
            }

            //split the input list in chunks of 1k
            var splitList = notificationDtoList.Select((x, i) => new { Index = i, Value = x }).GroupBy(x => x.Index / 1000).Select(x => x.Select(v => v.Value).ToList()).ToList();
            // Each element was paired with its position and grouped by position / 1000 using
            // integer division. Indexes 0 to 999 therefore form the first chunk and 1000 to 1999
            // the second, with the input order kept inside each chunk.
            return splitList;
        }
    }
}
