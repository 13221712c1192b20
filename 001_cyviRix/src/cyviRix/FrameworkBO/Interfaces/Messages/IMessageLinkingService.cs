using System;
using System.Collections.Generic;
using Neo.Core;

namespace cyviRix.FrameworkBO.Interfaces.Messages
{
    using Prm.BusinessObject;

    /// <summary>
    /// Keeps the links between an attachment group and its items in step with a new list of ids.
    /// </summary>
    public interface IMessageLinkingService
    {
        /// <summary>
        /// Puts together a list to unlink.
        /// It first unlinks no longer linking items and removes existing relationships from the list to add.
        /// </summary>
        /// <param name="rag">Existing attachment group</param>
        /// <param name="toAddLinkingList">Original list to link, will be modified</param>
        void UnlinkNoLongerLinkedItems(
            ObjectContext objectContext,
            RelAttachmentGroup rag,
            IList<Guid> toAddLinkingList);

        /// <summary>
        /// Relates any unlinked observation items to the attachment group
        /// </summary>
        void LinkUnlinkedItems(
            ObjectContext objectContext,
            Guid attachmentTypeUid,
            RelAttachmentGroup rag,
            IList<Guid> outstandingOrdersToResult);
    }
}
