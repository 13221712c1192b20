/*
 * Sends selected attachment groups as DPN documents, and verifies fax and direct-mail recipients
 * from order action XML for the current user.
 */
using AppService.Frameworks.Validation;
using cyviRix.FrameworkBO.Services.SendDocuments.DPN;
using Neo.Core;
using System.Collections.Generic;
using System.Xml;

namespace cyviRix.FrameworkBO.Interfaces.SendDocuments.DPN
{
    using static AppService.Core.Models.Users.CurrentUser;
    using Framework.Context;

    public interface ISendDocumentDpnAction
    {
        /// <summary>
        /// Save-on-success defaults to true and the send-type preferences default to None.
        /// </summary>
        CommandResult SendDocument(ObjectContext objectContext, DpnSendDocumentParameters sendParameters, List<System.Guid> relAttachmentGroupsToSend, CurrentUserDto currentUserDto, SendDocumentSentTypePreferences sendDocumentSendTypePreferences = SendDocumentSentTypePreferences.None, bool saveObjectContextOnSuccess = true);
        bool VerifyRecipientFaxAndDirectMail(ObjectContext objectContext, CurrentUserDto currentUserDto, XmlDocument visitProcedureOrderActionXml);
    }
}
