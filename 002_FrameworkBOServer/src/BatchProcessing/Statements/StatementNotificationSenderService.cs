/*
 * Sends a statement-available notification for one statement batch detail to that statement's
 * account responsible party. The detail is loaded and tagged on the request as an instance. The
 * request uses the default portal statement email template rooted on the party and a callback
 * naming the statements handler with both uids, then goes to the sending service. A missing detail
 * returns a failed status and nothing is sent.
 */
using Neo.Core;
using Neo.Framework;
using cyviRix.FrameworkBO.BatchProcessHandlers.Statements;
using cyviRix.FrameworkBO.FormattingTemplates;
using cyviRix.FrameworkBO.Services.BatchProcessing.Interfaces;
using cyviRix.FrameworkBO.Services.Notifications.Interfaces;
using cyviRix.FrameworkBO.Services.Notifications.Models;
using cyviRix.Framework.Types;
using cyviRix.Prm.BusinessObject;
using System;
using System.Collections.Generic;
using IStatementNotificationSenderService = cyviRix.FrameworkBO.BatchProcessHandlers.Statements.IStatementNotificationSenderService;

namespace FrameworkBO.Server.BatchProcessing.Statements
{
    public class StatementNotificationSenderService : IStatementNotificationSenderService
    {
        private readonly IAccountResponsiblePartyNotificationRequestCreator accountResponsiblePartyNotificationRequestCreator;
        private readonly INotificationSendingService notificationSendingService;

        public StatementNotificationSenderService(IAccountResponsiblePartyNotificationRequestCreator accountResponsiblePartyNotificationRequestCreator,
            INotificationSendingService notificationSendingService)
        {
            this.accountResponsiblePartyNotificationRequestCreator = accountResponsiblePartyNotificationRequestCreator;
            this.notificationSendingService = notificationSendingService;
        }

        /// <summary>
        /// Returns the sending service's status unchanged; only the missing-detail case builds a
        /// status here.
        /// </summary>
        public NotificationStatus SendStatementAvailableNotification(ObjectContext objectContext, Guid statementBatchDetailUid)
        {
            StatementBatchDetail statementBatchDetail = GetStatementBatchDetail(objectContext, statementBatchDetailUid);
            // Reached both for Guid.Empty and for a uid with no matching detail.
            if (statementBatchDetail == null)
            {
                var notificationStatusForError = new NotificationStatus() { IsSuccess = false };
                notificationStatusForError.SetFatalError(
                    "Unable to Send Statement Available Notification",
                    $"Unable to locate StatementBatchDetail {statementBatchDetailUid}");
                return notificationStatusForError;
            }

            var accountResponsiblePartyUid = statementBatchDetail.AccountResponsiblePartyUid;
            var serializeableInstanceUidWithObjectTypes = new List<SerializeableInstanceUidWithObjectType>
            {
                new SerializeableInstanceUidWithObjectType()
                {
                    // Records the full name of the StatementBatchDetail type next to its uid.
                    ObjectType = typeof(StatementBatchDetail)?.ToString(),
                    Uid = statementBatchDetailUid
                }
            };

            FormattingTemplateIdentifier formattingTemplateIdentifier = GetStatementAvailableFormattingTemplate(accountResponsiblePartyUid);

            // The callback carries the statement batch detail uid and the account responsible party uid.
            var callbackHandler = CreateCallbackHandler(statementBatchDetailUid, accountResponsiblePartyUid);
            var notificationRequest = accountResponsiblePartyNotificationRequestCreator.CreateRequest(accountResponsiblePartyUid,
                formattingTemplateIdentifier,
                Guid.Empty,
                NotificationSendGroup.ReadyForEmailNotification,
                callbackHandler,
                instanceUids: serializeableInstanceUidWithObjectTypes);

            return notificationSendingService.SendNotification(notificationRequest);
        }

        /// <summary>
        /// The handler is referenced by its AQN string. Uid1 gets whichever uid the caller passes
        /// first, here the statement batch detail uid, and Uid2 gets the party uid.
        /// </summary>
        private NotificationEventCallbackDefinition CreateCallbackHandler(Guid batchProcessDetailUid, Guid accountResponsiblePartyUid)
        {
            var callbackAqn = StatementsNotificationEventCallbackHandler.GetAqnString();
            var notificationEventCallbackDefinition = new NotificationEventCallbackDefinition()
            {
                CallbackAqn = callbackAqn,
                CallbackArgs = new NotificationEventCallbackArgs()
                {
                    Uid1 = batchProcessDetailUid,
                    Uid2 = accountResponsiblePartyUid
                }
            };
            return notificationEventCallbackDefinition;
        }

        private StatementBatchDetail GetStatementBatchDetail(ObjectContext objectContext,  Guid statementbatchDetailUid)
        {
            // Skips the lookup for Guid.Empty and reports it as not found.
            if (statementbatchDetailUid == Guid.Empty)
            {
                return null;
            }
            return new StatementBatchDetailFactory(objectContext).FindObject(statementbatchDetailUid);
        }

        /// <summary>
        /// Every party gets the same default template, and only RootObjectUid varies, set to the
        /// party uid.
        /// </summary>
        private FormattingTemplateIdentifier GetStatementAvailableFormattingTemplate(Guid accountResponsiblePartyUid)
        {
            return new FormattingTemplateIdentifier()
            {
                FormattingTemplateUid = SystemGuid.DefaultPortalAccountResponsiblePartyStatementEmailTemplate,
                RootObjectUid = accountResponsiblePartyUid
            };
        }
    }
}
