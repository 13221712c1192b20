/*
 * Works out the direct address the current user may send as for a sending provider, using prebuilt
 * SendDocumentCanSendAsData.
 */
using Neo.Core;
using System;

namespace cyviRix.FrameworkBO.Interfaces.SendDocuments
{
    using Framework.Context;
    using Prm.BusinessObject;
    using cyviRix.FrameworkBO.Services.SendDocuments.Models;

    public interface ISendDocumentCanSendAs
    {
        ViewSenderDirectAddress FromAddressForCurrentUser(
            ObjectContext objectContext, Guid sendingProviderUid,
            SendDocumentCanSendAsData sendAsData);

        /// <summary>
        /// Builds the SendDocumentCanSendAsData that FromAddressForCurrentUser takes.
        /// </summary>
        SendDocumentCanSendAsData GetSendDocumentCanSendAsDataInstance(ObjectContext objectContext,
            CurrentUserDto currentUserDto);
    }
}
