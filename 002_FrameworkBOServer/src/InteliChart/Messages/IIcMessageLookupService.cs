/*
 * Looks up Message records through an ObjectContext supplied by the caller. It lists a person's
 * messages with or without a subtype Guid, fetches one message by Guid or by external id string,
 * and returns a parent's external id.
 */
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using System;
using System.Collections.Generic;

namespace FrameworkBO.Server.InteliChart.Messages
{
    public interface IIcMessageLookupService
    {
        IList<Message> GetNotCompletedMessagesForPatient(ObjectContext oc, Guid personUid, Guid messageSubTypeUid);
        IList<Message> GetAllNotCompletedMessagesForPatient(ObjectContext oc, Guid personUid);
        IList<Message> GetAllMessagesForPatient(ObjectContext oc, Guid personUid, Guid messageSubTypeUid);
        Message GetMessage(ObjectContext objectContext, Guid messageId);
        /// <summary>
        /// messageSubTypeUid defaults to null, so the lookup can be made by external id alone.
        /// </summary>
        Message GetMessageByExternalMessageId(ObjectContext objectContext, string externalMessageId, Guid? messageSubTypeUid = null);
        string GetParentMessageExternalMessageId(ObjectContext objectContext, Guid messageId);
    }
}
