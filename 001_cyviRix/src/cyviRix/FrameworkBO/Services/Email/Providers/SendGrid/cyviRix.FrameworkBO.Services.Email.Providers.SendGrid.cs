/*
 * Wraps SendGrid operations (event settings, unsubscribe groups, suppressions and sending mail) as
 * typed calls that all funnel through SendGridNorsaviaService.Process. Each service builds a
 * request object and hands it to Process. Process checks configuration, forwards the request
 * through INorsaviaService to a configured URL with bearer-key headers, and fills a response whose
 * success flag is set only when the HTTP status matches the request's expected code.
 * SendGridEmailService turns an Email into a SendGridMessage with unsubscribe-group, tracking and
 * inline-image data before sending. SendGridSuppressionService also merges group and global
 * suppression lists into one map from address to group ids.
 */
using System;
using System.Collections.Generic;
using cyviRix.FrameworkBO.Repositories.Models;
using SendGrid.Helpers.Mail;

namespace cyviRix.FrameworkBO.Services.Email.Providers.SendGrid
{
    using cyviRix.FrameworkBO.Services.Email.Providers.SendGrid.Models.Responses;
    using cyviRix.FrameworkBO.Services.Email.Models;
    using cyviRix.FrameworkBO.Services.Email.Providers.SendGrid.Models.Requests;
    using cyviRix.FrameworkBO.Services.Email.Interfaces;
    using cyviRix.FrameworkBO.Services.Email.Providers.SendGrid.Interfaces;
    using cyviRix.FrameworkBO.Services.Email.SendGrid.Interfaces;
    using global::FrameworkBO.Util.EmailService;
    using Newtonsoft.Json;
    using AppService.Core;
    using AppService.Core.Models.NotificationService;
    using System.Net.Http;
    using cyviRix.FrameworkBO.Services.HtmlTransformation;
    using cyviRix.FrameworkBO.Services.HtmlTransformation.Models;
    using EmailAddress = global::SendGrid.Helpers.Mail.EmailAddress;
    using ISendGridNorsaviaResponse = cyviRix.FrameworkBO.Services.Email.Providers.SendGrid.Models.Responses.ISendGridNorsaviaResponse;
    using ISendGridSuppressionService = cyviRix.FrameworkBO.Services.Email.Providers.SendGrid.Interfaces.ISendGridSuppressionService;

    /// <summary>
    /// Event settings calls, each a one-request pass-through to Process. The response is not
    /// checked here, so callers must read Result.IsSuccess themselves.
    /// </summary>
    public class EventService : IEventService
    {
        private readonly ISendGridNorsaviaService _sendGridNorsaviaService;

        public EventService(ISendGridNorsaviaService sendGridNorsaviaService)
        {
            _sendGridNorsaviaService = sendGridNorsaviaService;
        }

        public EventResponse Get()
        {
            var getRequest = new EventGetRequest();

            var getResponse = _sendGridNorsaviaService.Process<EventResponse>(getRequest);

            return getResponse;
        }

        public EventResponse Patch(EventContent eventContent)
        {
            var patchRequest = new EventPatchRequest(eventContent);

            var patchResponse = _sendGridNorsaviaService.Process<EventResponse>(patchRequest);

            return patchResponse;
        }
    }

    /// <summary>
    /// Suppression lookups and edits. Methods taking an EmailUnsubscribeGroupDto turn its
    /// ReferenceId into the integer group id with Convert.ToInt32, which yields 0 for a null
    /// ReferenceId and throws when the value cannot be converted to an int.
    /// </summary>
    public class SendGridSuppressionService : ISendGridSuppressionService, IEmailProviderSuppressionService
    {
        private readonly ISendGridNorsaviaService _sendGridNorsaviaService;

        public SendGridSuppressionService(ISendGridNorsaviaService sendGridNorsaviaService)
        {
            _sendGridNorsaviaService = sendGridNorsaviaService;
        }

        /// <summary>
        /// Use this if you need to determine which email are globally unsubscribed.
        /// If the email appears in the list returned, then it will be unsubscribed for all groups
        /// No group details in these results
        /// </summary>
        /// <returns></returns>
        public SuppressionResponse_RecipientEmailWithCreated_List GetListGlobal()
        {
            var getRequest = new SuppressionRequest_GetList();

            var getResponse = _sendGridNorsaviaService.Process<SuppressionResponse_RecipientEmailWithCreated_List>(getRequest);

            return getResponse;
        }

        /// <summary>
        /// This endpoint allows you to retrieve a list of all suppressions for all Unsubscribe Groups. The results are paginated with a limit of 500 records per page.
        /// </summary>
        /// <returns></returns>
        public SuppressionResponse_RecipientEmailWithGroupDetailsList GetListGroup()
        {
            var getRequest = new SuppressionRequest_GetListAllForGroups();

            var getListResponse = _sendGridNorsaviaService.Process<SuppressionResponse_RecipientEmailWithGroupDetailsList>(getRequest);

            return getListResponse;
        }

        /// <summary>
        /// returns email address => List integer of group ids
        /// </summary>
        /// <returns></returns>
        public Dictionary<string, List<int>> GetUnsubscribeDictionary()
        {
            Dictionary<string, List<int>> unsubscribeDictionary = new Dictionary<string, List<int>>();


            // Both lists are fetched and checked before anything is merged. A failure in either
            // throws EmailServiceException, so no partial map is ever returned.
            var listGlobalUnsubscribeResponse = GetListGlobal();

            if (listGlobalUnsubscribeResponse.Result.IsSuccess == false)
            {
                throw new EmailServiceException("SendGridSuppressionService.GetUnsubscribeDictionary GetListGlobal was not successfull");
            }

            var listGroupUnsubscirbeResponse = GetListGroup();

            if (listGroupUnsubscirbeResponse.Result.IsSuccess == false)
            {
                throw new EmailServiceException("SendGridSuppressionService.GetUnsubscribeDictionary GetListGroup was not successfull");
            }

            // Group suppressions go in first: each address gets the ids of the groups it left, in
            // reply order, and blank addresses are skipped. Keys use the default case-sensitive
            // comparer, so the same address in different casing becomes two entries. An address
            // listed twice for one group gets that id twice.
            foreach (var sendGridUnsubscriber in listGroupUnsubscirbeResponse.Content)
            {
                if (string.IsNullOrEmpty(sendGridUnsubscriber.Email))
                {
                    continue;
                }

                if (!unsubscribeDictionary.ContainsKey(sendGridUnsubscriber.Email))
                {
                    unsubscribeDictionary.Add(sendGridUnsubscriber.Email, new List<int>());
                }

                unsubscribeDictionary[sendGridUnsubscriber.Email].Add(sendGridUnsubscriber.GroupId);
            }

            foreach (var sendgridGlobalUnsubscriber in listGlobalUnsubscribeResponse.Content)
            {
                if (string.IsNullOrEmpty(sendgridGlobalUnsubscriber.Email))
                {
                    continue;
                }

                if (!unsubscribeDictionary.ContainsKey(sendgridGlobalUnsubscriber.Email))
                {
                    unsubscribeDictionary.Add(sendgridGlobalUnsubscriber.Email, new List<int>());
                }

                //0 means unsubscribed for all groups
                const int addedGroupIdForGlobalUnsubscribe = 0;

                unsubscribeDictionary[sendgridGlobalUnsubscriber.Email].Add(addedGroupIdForGlobalUnsubscribe);
            }

            return unsubscribeDictionary;
        }
        /// <summary>
        /// Unlike GetListGlobal, this list request carries the group id and is read as plain
        /// recipient addresses for that one group. A null unsubscribeGroup throws here, whereas
        /// Create and Delete accept null.
        /// </summary>
        public SuppressionResponse_RecipientEmails GetListGroupByGroup(EmailUnsubscribeGroupDto unsubscribeGroup)
        {
            var id = Convert.ToInt32(unsubscribeGroup.ReferenceId);
            var getListRequest = new SuppressionRequest_GetList(id);

            var getListResponse = _sendGridNorsaviaService.Process<SuppressionResponse_RecipientEmails>(getListRequest);

            return getListResponse;
        }

        public SuppressionResponse_RecipientEmail GetGlobal(string emailAddress)
        {
            const bool globalUnsubscribe = false;
            var getRequest = new SuppressionRequest_Get(emailAddress, globalUnsubscribe);

            var getResponse = _sendGridNorsaviaService.Process<SuppressionResponse_RecipientEmail>(getRequest);

            return getResponse;
        }

        public SuppressionResponse_RecipientEmail Create(string emailAddress, EmailUnsubscribeGroupDto unsubscribeGroup)
        {
            // A null group leaves the id null, so the request is built without a group id. A
            // non-null group must have a ReferenceId convertible to int.
            int? id = null;
            if (unsubscribeGroup != null)
            {
                id = Convert.ToInt32(unsubscribeGroup.ReferenceId);
            }
            var createRequest = new SuppressionRequest_Create(emailAddress, id);

            var createResponse = _sendGridNorsaviaService.Process<SuppressionResponse_RecipientEmail>(createRequest);

            return createResponse;
        }

        public SuppressionResponse_None Delete(string emailAddress, EmailUnsubscribeGroupDto unsubscribeGroup)
        {
            // Uses the same id handling as Create. The reply content is typed as object, so only
            // Result and the raw request and response strings from Process carry information.
            int? id = null;
            if (unsubscribeGroup != null)
            {
                id = Convert.ToInt32(unsubscribeGroup.ReferenceId);
            }
            var createRequest = new SuppressionRequest_Delete(emailAddress, id);

            var createResponse = _sendGridNorsaviaService.Process<SuppressionResponse_None>(createRequest);

            return createResponse;
        }
    }

    /// <summary>
    /// Unsubscribe group create, read, edit and delete calls. Each builds one request and returns
    /// Process's response unchecked. Delete's reply is typed as a group list.
    /// </summary>
    public class UnsubscribeGroupService : IUnsubscribeGroupService
    {
        private readonly ISendGridNorsaviaService _sendGridNorsaviaService;

        public UnsubscribeGroupService(ISendGridNorsaviaService sendGridNorsaviaService)
        {
            _sendGridNorsaviaService = sendGridNorsaviaService;
        }

        public UnsubscribeGroupResponse_UnsubscribeGroupList GetList()
        {
            var request = new UnsubscribeGroupGetListRequest();
            return _sendGridNorsaviaService.Process<UnsubscribeGroupResponse_UnsubscribeGroupList>(request);
        }

        public UnsubscribeGroupResponse_UnsubscribeGroup Get(int unsubscribeGroupId)
        {
            var request = new UnsubscribeGroupGetRequest(unsubscribeGroupId);
            return _sendGridNorsaviaService.Process<UnsubscribeGroupResponse_UnsubscribeGroup>(request);
        }

        public UnsubscribeGroupResponse_UnsubscribeGroup Create(string name, string description)
        {
            var request = new UnsubscribeGroupCreateRequest(name, description);
            return _sendGridNorsaviaService.Process<UnsubscribeGroupResponse_UnsubscribeGroup>(request);
        }

        public UnsubscribeGroupResponse_UnsubscribeGroup Edit(int unsubscribeGroupId, string name, string description)
        {
            var request = new UnsubscribeGroupEditRequest(unsubscribeGroupId, name, description);
            return _sendGridNorsaviaService.Process<UnsubscribeGroupResponse_UnsubscribeGroup>(request);
        }

        public UnsubscribeGroupResponse_UnsubscribeGroupList Delete(int unsubscribeGroupId)
        {
            var request = new UnsubscribeGroupDeleteRequest(unsubscribeGroupId);
            return _sendGridNorsaviaService.Process<UnsubscribeGroupResponse_UnsubscribeGroupList>(request);
        }
    }

    /// <summary>
    /// Single transport for every SendGrid call in this file. It owns the configuration check, the
    /// translation of a request into a RequestDto, and the HTTP status check.
    /// </summary>
    public class SendGridNorsaviaService : ISendGridNorsaviaService
    {
        /// <summary>
        /// Every RequestDto is marked with environment PROD and service SENDGRID. The configured
        /// client id is attached to outgoing messages under the NorsaviaId custom arg.
        /// </summary>
        const string Production = "PROD";
        const string NorsaviaIdTag = "NorsaviaId";
        const string SendGridClientKey = "SENDGRID";

        private readonly ISendGridConfigurationService _sendGridConfigurationService;

        private readonly INorsaviaService _norsaviaService;

        public SendGridNorsaviaService(INorsaviaService norsaviaService, ISendGridConfigurationService sendGridConfigurationService)
        {
            _norsaviaService = norsaviaService;
            _sendGridConfigurationService = sendGridConfigurationService;
        }

        /// <summary>
        /// the request contains all the content and all the routing / headers necessary to transmit from a message
        /// the response encapsulates the core point response direction to our requester via an ISendGridNorsaviaResponse
        /// 
        /// ISendGridNorsaviaResponse defaults and type specifies
        ///  .Result.IsSuccess = false
        ///  .Result.ResultMessage = "Not Implemented";
        ///  .From make sure to parse the JSON into an easily consumable format (stripping the wrapper from the JSON)
        /// </summary>
        /// <returns></returns>
        public TResponse Process<TResponse>(SendGridNorsaviaRequestBase request) where TResponse : ISendGridNorsaviaResponse, new()
        {
            // ResultMessage is overwritten at each stage, so after an early return it records how
            // far processing got.
            var response = new TResponse();
            response.Result.ResultMessage = "Pre Verify Setup";

            // When configuration reports it is not set up, nothing is sent, and RequestRaw,
            // ResponseRaw and IsSuccess stay as the new response had them.
            var getIsSetupResult = GetIsSetup();

            if (getIsSetupResult == false)
            {
                response.Result.ResultMessage = "GetIsSetup Call (To Check Transmission Setup) Returned False";
                return response;
            }

            response.Result.ResultMessage = "Post Verify Setup (Setup Call Returned True)";

            var responseMessage = SendMessage(request);

            // Serialized after SendMessage, so any change BuildRequest made to the request's
            // SendGridMessage is already in place when RequestRaw is captured.
            response.RequestRaw = JsonConvert.SerializeObject(request);
            response.ResponseRaw = JsonConvert.SerializeObject(responseMessage);


            // The status must equal the request's own expected code exactly. For example, a
            // request expecting 201 that receives 200 is reported as a failure with both codes in
            // the message, and the body is never read.
            if (responseMessage.StatusCode != request.SuccessHttpStatusCode)
            {
                response.Result.ResultMessage = "Call To Email Provider Returned Non Success.  Expected: " + request.SuccessHttpStatusCode.ToString() + " Recieved: " + responseMessage.StatusCode.ToString();
                return response;
            }

            // The body is read by blocking on the task. An exception from the read surfaces as an
            // AggregateException from Wait.
            var readContentTask = responseMessage.Content.ReadAsStringAsync();
            readContentTask.Wait();
            var rawContent = readContentTask.Result;

            // Parsing is left to the response type, and IsSuccess becomes true only after it
            // returns without throwing.
            response.ProcessRawContent(rawContent);
            response.Result.IsSuccess = true;
            response.Result.ResultMessage = "Success In Email.Process";

            return response;
        }

        public bool GetIsSetup()
        {
            return _sendGridConfigurationService.GetIsSetup();
        }

        /// <summary>
        /// Builds the RequestDto and blocks on the Norsavia send to the configured URL. Process
        /// uses the returned HttpResponseMessage for both the status check and the body.
        /// </summary>
        private HttpResponseMessage SendMessage(SendGridNorsaviaRequestBase request)
        {
            var norsaviaUrl = _sendGridConfigurationService.DralanoVaultSyncUrl;

            var requestDto = BuildRequest(request);

            var requestTask = _norsaviaService.SendNorsaviaMessage(requestDto, norsaviaUrl, SendGridClientKey, true);
            requestTask.Wait();

            return requestTask.Result;
        }

        /// <summary>
        /// A SendGridMessage takes priority: it gets the NorsaviaId custom arg and is serialized as
        /// the body. Otherwise the request's raw Body is used, and with neither the body stays
        /// null. The message is changed in place, so the caller's SendGridMessage still carries the
        /// custom arg afterward.
        /// </summary>
        private RequestDto BuildRequest(SendGridNorsaviaRequestBase sendGridNorsaviaRequestDto)
        {
            var norsaviaId = _sendGridConfigurationService.NorsaviaClientId;

            var sendGridMessage = sendGridNorsaviaRequestDto.SendGridMessage;
            sendGridMessage?.AddCustomArg(NorsaviaIdTag, norsaviaId);

            string requestBody = null;

            if (sendGridMessage != null)
            {
                requestBody = sendGridMessage.Serialize();
            }
            else if (sendGridNorsaviaRequestDto.Body != null)
            {
                requestBody = sendGridNorsaviaRequestDto.Body;
            }

            // Only a Method of exactly "POST" adds a Content-Type header. Any other value,
            // including "post" or "PATCH", sends only Authorization.
            RequestDto requestDto = new RequestDto
            {
                Body = requestBody,
                Async = sendGridNorsaviaRequestDto.Async,
                Service = SendGridClientKey,
                Headers = GenerateHeaders(sendGridNorsaviaRequestDto.Method == "POST"),
                QueryParams = sendGridNorsaviaRequestDto.QueryParams,
                Method = sendGridNorsaviaRequestDto.Method,
                Resource = sendGridNorsaviaRequestDto.Resource,
                Enviroment = Production,
                NorsaviaId = norsaviaId

            };
            return requestDto;
        }

        /// <summary>
        /// Authorization is always Bearer followed by the configured key, read on each call.
        /// Content-Type application/json is appended only when requested.
        /// </summary>
        private List<KeyValuePair<string, string>> GenerateHeaders(bool includeContentType)
        {
            var sendGridApiKey = _sendGridConfigurationService.ApiKey;

            var apiKeyBearer = $"Bearer {sendGridApiKey}";
            var headers = new List<KeyValuePair<string, string>> { new KeyValuePair<string, string>("Authorization", apiKeyBearer) };
            if (includeContentType)
                headers.Add(new KeyValuePair<string, string>("Content-Type", "application/json"));

            return headers;
        }
    }

    /// <summary>
    /// Sends an Email by converting it to a SendGridMessage and passing it to Process inside a
    /// SendEmailRequest. The reply is returned unchecked.
    /// </summary>
    public class SendGridEmailService : IEmailProviderService
    {
        private readonly ISendGridNorsaviaService _sendGridNorsaviaService;
        private readonly IEmailUnsubscribeGroupReferenceIdMapper _unsubscribeGroupReferenceIdMapper;

        /// <summary>
        /// Custom arg name under which each email's tracking uid is attached to the message.
        /// </summary>
        private const string PRM_EMAIL_TRACKING_KEY = "PrmEmailTrackingUid";

        public SendGridEmailService(ISendGridNorsaviaService sendGridNorsaviaService, IEmailUnsubscribeGroupReferenceIdMapper unsubscribeGroupReferenceIdMapper)
        {
            _sendGridNorsaviaService = sendGridNorsaviaService;
            _unsubscribeGroupReferenceIdMapper = unsubscribeGroupReferenceIdMapper;
        }

        public SendEmailResponse Send(Email email)
        {
            var sendGridMessage = BuildSendGridMessage(email, _unsubscribeGroupReferenceIdMapper);
            var sendEmailRequest = new SendEmailRequest(sendGridMessage);
            return _sendGridNorsaviaService.Process<SendEmailResponse>(sendEmailRequest);
        }

        public bool GetIsSetup()
        {
            return _sendGridNorsaviaService.GetIsSetup();
        }

        private SendGridMessage BuildSendGridMessage(Email email, IEmailUnsubscribeGroupReferenceIdMapper emailUnsubscribeGroupReferenceIdMapper)
        {
            // The bundled id selects the ASM group, and the list supplies the groups to display
            // with it. A bundled id of 0 later means no ASM block is added at all.
            var bundledReferenceId = emailUnsubscribeGroupReferenceIdMapper.GetReferenceId(email.NotificationSendGroup);

            //if there are no subscriptions here it might return 0
            var listOfUnubscribeGroupReferenceIds = emailUnsubscribeGroupReferenceIdMapper.GetListOfUnubscribeGroupReferenceIds(email.NotificationSendGroup, email.NotificationSendGroupsForManagement);

            // Order matters. Mapping creates the message and assigns the whole Attachments list,
            // and tracking replaces TrackingSettings outright. Image conversion runs last so its
            // inline attachments are appended to the mapped ones rather than overwritten by them.
            var sendGridMessage = MapEmailToSendGridMessage(email);
            sendGridMessage = MarkMessageWithSubscriptionInformation(sendGridMessage, bundledReferenceId, listOfUnubscribeGroupReferenceIds);
            sendGridMessage = MarkMessageWithTrackingConfiguration(sendGridMessage);

            // Stored as a string custom arg. BuildRequest adds NorsaviaId beside it when the
            // message is sent.
            sendGridMessage.AddCustomArg(PRM_EMAIL_TRACKING_KEY, email.PrmEmailTrackingUid.ToString());


            ConvertFromEmbeddedImagesToAttachedImages(ref sendGridMessage);


            return sendGridMessage;
        }

        /// <summary>
        /// Runs the extractor on one HTML body. The images are added to msg, each with its CID, and
        /// the rewritten HTML is returned only when the extractor finds at least one attachment and
        /// returns nonblank HTML. Otherwise the input comes back unchanged and msg gains nothing.
        /// </summary>
        private static string ConvertFromEmbeddedImagesToAttachedImages(ref SendGridMessage msg, string contents)
        {
            HtmlEmbeddedImageExtractor htmlEmbeddedImageExtractor = new HtmlEmbeddedImageExtractor();
            HtmlEmbeddedImageParts htmlEmbeddedImageParts = htmlEmbeddedImageExtractor.PartsFromMessage(contents);

            if (htmlEmbeddedImageParts?.HtmlAttachments != null && htmlEmbeddedImageParts.HtmlAttachments.Count > 0 && !string.IsNullOrWhiteSpace(htmlEmbeddedImageParts.HtmlContent))
            {
                foreach (var htmlAttachment in htmlEmbeddedImageParts.HtmlAttachments)
                {
                    msg.AddAttachment(htmlAttachment.FileName, htmlAttachment.Base64Content, htmlAttachment.Type, htmlAttachment.Disposition, htmlAttachment.CID);
                }

                return htmlEmbeddedImageParts.HtmlContent;
            }

            return contents;
        }

        /// <summary>
        /// Picks a single HTML body to convert: HtmlContent if it is nonblank, else the first
        /// Contents entry whose Type is exactly "text/html" (case-sensitive) with a nonblank value.
        /// Only that one body is rewritten, and later HTML entries are left alone. A null message
        /// is skipped.
        /// </summary>
        private static void ConvertFromEmbeddedImagesToAttachedImages(ref SendGridMessage msg)
        {
            if (msg == null)
            {
                return;
            }

            if (!string.IsNullOrWhiteSpace(msg.HtmlContent))
            {
                msg.HtmlContent = ConvertFromEmbeddedImagesToAttachedImages(ref msg, msg.HtmlContent);
                return;
            }


            if (msg.Contents?.Count > 0)
            {
                foreach (var htmlContent in msg.Contents)
                {
                    if (String.Compare(htmlContent.Type, "text/html") == 0 && !String.IsNullOrWhiteSpace(htmlContent.Value))
                    {
                        htmlContent.Value = ConvertFromEmbeddedImagesToAttachedImages(ref msg, htmlContent.Value);
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Copies sender, subject, both bodies and recipients. email.To must be non-null because it
        /// is enumerated directly, while a null Attachments collection is skipped.
        /// </summary>
        private SendGridMessage MapEmailToSendGridMessage(Email email)
        {
            var sendGridMessage = new SendGridMessage
            {
                From = new EmailAddress(email.From.Email, email.From.Name),
                Subject = email.Subject,
                HtmlContent = email.HtmlContent,
                PlainTextContent = email.PlainTextContent
            };

            var emailAddresses = new List<EmailAddress>();
            foreach (var toAddress in email.To)
            {
                emailAddresses.Add(new EmailAddress(toAddress.Email, toAddress.Name));
            }
            sendGridMessage.AddTos(emailAddresses);

            if (email.Attachments != null)
            {
                MapAttachmentsToSendGridMessage(email, sendGridMessage);
            }

            AddDebugFooterIfImplemented(email, sendGridMessage);

            return sendGridMessage;
        }

        /// <summary>
        /// Builds a new list holding Content, Type and Filename for each attachment and assigns it,
        /// replacing any list already on the message.
        /// </summary>
        private void MapAttachmentsToSendGridMessage(Email email, SendGridMessage sendGridMessage)
        {
            var attachmentList = new List<Attachment>();
            foreach (var emailAttachment in email.Attachments)
            {
                var sendGridAttachemnt = new Attachment();
                sendGridAttachemnt.Content = emailAttachment.Content;
                sendGridAttachemnt.Type = emailAttachment.Type;
                sendGridAttachemnt.Filename = emailAttachment.Filename;

                attachmentList.Add(sendGridAttachemnt);
            }
            sendGridMessage.Attachments = attachmentList;
        }

        /// <summary>
        /// Only a nonempty DebugInfo adds a footer. The plain text has two blank lines, then the
        /// info, the local short time as the current culture formats it, and "Via Norsavia", each
        /// on its own line. The HTML copy swaps every newline for &lt;br&gt;, so DebugInfo "x" at
        /// 3:05 PM reads &lt;br&gt;&lt;br&gt;x&lt;br&gt;3:05 PM&lt;br&gt;Via Norsavia.
        /// </summary>
        private void AddDebugFooterIfImplemented(Email email, SendGridMessage sendGridMessage)
        {
            //Provide debug info - has the system marked this email to add the debug footer?
            if (!string.IsNullOrEmpty(email.DebugInfo))
            {
                const string topicSubScriptionMessage = "Via Norsavia";
                var timeSent = DateTime.Now.ToShortTimeString();
                var debugInfo = email.DebugInfo;

                var plainTextFooter = Environment.NewLine + Environment.NewLine + debugInfo + Environment.NewLine + timeSent + Environment.NewLine + topicSubScriptionMessage;
                var htmlFooter = plainTextFooter.Replace(Environment.NewLine, "<br>");


                sendGridMessage.SetFooterSetting(true, htmlFooter, plainTextFooter);
            }
        }

        /// <summary>
        /// Replaces any existing TrackingSettings with click tracking (also in plain text), open
        /// tracking, and subscription tracking that places the unsubscribe marker, after two line
        /// breaks in HTML. Returns the same instance it was given.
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
                    Enable = true
                },
                SubscriptionTracking = new SubscriptionTracking
                {
                    Enable = true,
                    Text = "<% Unsubscribe %>",
#pragma warning disable RS0030 // Do not used banned APIs
                    Html = $"<br><br><% Unsubscribe %>"
#pragma warning restore RS0030 // Do not used banned APIs
                }
            };

            return sendGridMessage;
        }

        /// <summary>
        /// Leaves the message without an ASM block when groupId is 0. Otherwise the block is set,
        /// e.g. groupId 12 with [12, 15] gives Asm.GroupId 12 and GroupsToDisplay [12, 15]; the
        /// list is stored as given.
        /// </summary>
        public static SendGridMessage MarkMessageWithSubscriptionInformation(SendGridMessage sendGridMessage, int groupId, List<int> groupsToDisplay)
        {
            if (groupId == 0)
                return sendGridMessage;

            sendGridMessage.Asm = new ASM
            {
                GroupId = groupId,
                GroupsToDisplay = groupsToDisplay
            };

            return sendGridMessage;
        }
    }
}
