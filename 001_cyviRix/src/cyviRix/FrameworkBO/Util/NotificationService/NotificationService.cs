/*
 * Task entry point that receives a SendNotification request and emails the people it names. Start
 * hands the request to SendNotification, which blocks on the async path. That path opens an
 * ObjectContext, resolves the sender details of the service site and builds one Notification per
 * contact. It fills each Notification with template HTML when FormattingTemplateId is set, plus
 * the shared plain text, subject and site. It then keeps only notifications with SendEmail and an
 * address and passes them to IEmailService.SendNewMessageAsync, sending one message per person
 * when a template is set and batched messages otherwise.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using FrameworkBO.FormattingTemplates;
using FrameworkBO.Util.EmailService;
using FrameworkBO.Util.NotificationService;
using cyviRix.Framework.Interfaces;
using cyviRix.Framework.Service;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.Prm.BusinessObject;
using Neo.Core;

namespace cyviRix.FrameworkBO.Util.NotificationService
{
    public class NotificationService : SecuredSyncTask
    {
        private readonly IPersonContactListService _personContactListService;
        private readonly IEmailService _emailService;


        /// <summary>
        /// Only parameters[0] is read, and it must be a SendNotification or the cast throws. A null
        /// or empty parameter array returns a message string instead of a bool.
        /// </summary>
        public override object Start(IDBContext idbContext, params object[] parameters)
        {
            if (parameters == null || parameters.Length == 0)
            {
                return "Parameter list is empty.";
            }
            var sendDto = (SendNotification)parameters[0];
            return SendNotification(idbContext, sendDto);
        }

        public NotificationService() : this(new PersonContactListService(), new EmailService())
        {
        }

        public NotificationService(IPersonContactListService personContactListService, IEmailService emailService)
        {
            _personContactListService = personContactListService;
            _emailService = emailService;
        }

        public bool SendNotification(IDBContext idbContext, SendNotification sendDto)
        {
            // Task.Run followed by .Result blocks the caller until sending finishes. Exceptions
            // from the async path surface wrapped in an AggregateException.
            var sentSuccessful = Task.Run(() => SendNotificationAsync(idbContext, sendDto)).Result;
            return sentSuccessful;
        }

        private async Task<bool> SendNotificationAsync(IDBContext idbContext, SendNotification sendDto)
        {
            bool isSendingComplete = false;

            // This context serves the service-site lookup and the email service's parameter
            // fetches and is disposed once sending ends. BuildNotificationList uses idbContext
            // instead.
            using(var oc = idbContext.GetObjectContext("NotificationService", true))
            {
                var serviceSiteDto = GetServiceSiteDetails(oc, sendDto.ServiceSiteId);
                var notificationDtoList = BuildNotificationList(idbContext, sendDto, serviceSiteDto);

                var emailSuccessful = await SendEmailAsync(oc, notificationDtoList, sendDto);
                isSendingComplete = emailSuccessful;
            }
            return isSendingComplete;

        }

        /// <summary>
        /// Sends an message to email 
        /// </summary>
        /// <param name="notificationDtoList">List of notification dtos that contains the specific patient details.</param>
        /// <param name="sendDto">Dto that contains the information used to craft the message.</param>

        private async Task<bool> SendEmailAsync(ObjectContext oc, IEnumerable<Notification> notificationDtoList, SendNotification sendDto)
        {
            var isSuccessful = false;
            var notifications = new List<Notification>();

            foreach (var notification in notificationDtoList)
            {
                if (notification.SendEmail && (!string.IsNullOrEmpty(notification.Email1) ||  !string.IsNullOrEmpty(notification.Email2)))
                {
                    //only include patients with emails and SendEmail is selected
                    notifications.Add(notification);
                }
            }
            // isSuccessful is passed as the sendAsList argument, not as a result. A template makes
            // each notification's HTML person-specific, so messages cannot share content.
            if(sendDto.FormattingTemplateId != Guid.Empty)
            {
                //send each notification as its own message because its html content is specific to each patient
                isSuccessful = true;
            }

            // If filtering leaves no notifications, either path posts nothing and returns true.
            var success = await _emailService.SendNewMessageAsync(oc, notifications, isSuccessful);
            return success;
        }

        /// <summary>
        /// Builds a list of Notification Dto.
        /// </summary>
        /// <param name="idbContext">Database context to be used for fetching.</param>
        /// <param name="sendDto">Dto object that contains the patient details.</param>
        /// <param name="serviceSiteDto">Dto that contains the service sites email details</param>
        public IEnumerable<Notification> BuildNotificationList(IDBContext idbContext, SendNotification sendDto, ServiceSite serviceSiteDto)
        {
            var notificationDtoList = GetPersonContactList(idbContext, sendDto);

            foreach (var notificationDto in notificationDtoList)
            {
                if (sendDto.FormattingTemplateId != Guid.Empty)
                {
                    // Renders the template once per person. Without a template, HtmlContent stays
                    // as the contact service set it.
                    notificationDto.HtmlContent = GenerateHtmlFromTemplateId(idbContext, notificationDto.PersonUid, sendDto.FormattingTemplateId);
                }

                // Plain text, subject and site are overwritten identically on every notification,
                // which is what lets the batched path take them from a chunk's first item.
                notificationDto.PlainTextContent = sendDto.PlainTextContent;
                notificationDto.ServiceSite = serviceSiteDto;
                notificationDto.Subject = sendDto.Subject;
            }

            return notificationDtoList;

        }

        /// <summary>
        /// When the site is not found, FromEmail and FromName stay null and EmailService falls back
        /// to the defaults. A site with a null Email1 or FormalName also gets the defaults.
        /// </summary>
        private ServiceSite GetServiceSiteDetails(ObjectContext oc, Guid serviceSiteId)
        {
            var serviceSiteDto = new ServiceSite();
            GetDefaultValues(oc, serviceSiteDto);

            var serviceSiteFactory = new ListServiceSiteFactory(oc);
            var serviceSiteListBo = serviceSiteFactory.FindObject(serviceSiteId);

            if (serviceSiteListBo != null)
            {
                serviceSiteDto.FromEmail = serviceSiteListBo.Email1 ?? serviceSiteDto.DefaultFromEmail;
                serviceSiteDto.FromName = serviceSiteListBo.FormalName ?? serviceSiteDto.DefaultFromName;
            }

            return serviceSiteDto;
        }

        private void GetDefaultValues(ObjectContext oc, ServiceSite serviceSiteDto)
        {
            // A missing parameter becomes "", so the defaults are never null.
            serviceSiteDto.DefaultFromEmail = new ListProductParameterFactory(oc).FindObject(SystemGuid.ProductParameterSendGridDefaultFromAddress)?.StringValue ?? "";
            serviceSiteDto.DefaultFromName = new ListProductParameterFactory(oc).FindObject(SystemGuid.ProductParameterSendGridDefaultFromName)?.StringValue ?? "";
        }

        private string GenerateHtmlFromTemplateId(IDBContext idbContext, Guid patientId, Guid templateId)
        {
            var interpreter = new TemplateInterpreter();

            try
            {
                var html = interpreter.InterpretToHTML<PrmServerTextControl>(idbContext, patientId, templateId);
                return html;
            }
            catch(Exception e)
            {
                // The original error is kept as the inner exception. Because this runs while
                // building the list, a failure for one person stops the whole send.
                throw new Exception("Unable to generate email message", e);
            }
        }

        private List<Notification> GetPersonContactList(IDBContext idbContext, SendNotification sendDto)
        {
            // Only a null PatientIds short-circuits; an empty collection is still passed to the
            // contact service.
            if (sendDto.PatientIds == null)
            {
                return new List<Notification>();
            }
            return _personContactListService.GetPersonContactList(idbContext, sendDto);
        }
    }
}
