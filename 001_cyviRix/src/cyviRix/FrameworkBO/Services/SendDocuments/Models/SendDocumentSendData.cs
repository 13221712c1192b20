/*
 * Collects everything the send service needs for one send: send type, user, sending provider,
 * recipient, message, from-address, audit data, can-send-as data and type preferences. The
 * constructor gives most nested objects empty instances, so callers can set their fields without
 * null checks, but Recipient stays null until configuration supplies one.
 * SaveObjectContextOnSuccess defaults to true, and the DPN action overwrites it with its caller's
 * choice.
 */
using System;
using System.Collections.Generic;

using cyviRix.Framework.Context;
using cyviRix.FrameworkBO.Services.SendDocuments.Interfaces;
using cyviRix.FrameworkBO.Util.DisclosureReason;
using static AppService.Core.Models.Users.CurrentUser;

namespace cyviRix.FrameworkBO.Services.SendDocuments.Models
{
    public class SendDocumentSendData
    {
        public SendDocumentSendData()
        {
            AuditCreationData = new RecordDisclosureAuditCreationData();
            CreateDisclosureReasonsByPatient = new Dictionary<Guid, SendType>();
            CurrentUser = new CurrentUserDto();
            FromAddress = new DirectAddressFromArguments();
            Message = new MessageArguments();
            Recipient = null;
            SendDocumentCanSendAsData = new SendDocumentCanSendAsData();
            SaveObjectContextOnSuccess = true;
        }

        public bool SaveObjectContextOnSuccess { get; set; }

        public SendType SendType { get; set; }

        public CurrentUserDto CurrentUser { get; set; }

        public Guid SendingProviderUid { get; set; }

        public ISendDocumentRecipient Recipient { get; set; }

        public MessageArguments Message { get; set; }

        public DirectAddressFromArguments FromAddress { get; set; }

        public RecordDisclosureAuditCreationData AuditCreationData { get; set; }

        public SendDocumentCanSendAsData SendDocumentCanSendAsData { get;set; }

        /// <summary>
        /// Maps a Guid to the send type for which a disclosure reason is to be created, and starts
        /// empty.
        /// </summary>
        public Dictionary<Guid, SendType> CreateDisclosureReasonsByPatient { get; set; }

        public SendDocumentSentTypePreferences SendDocumentSendTypePreferences { get; set; }
    }
}
