using System.Collections.Generic;
using Neo.Core;
using FrameworkBO.Util.DirectMail.Nitor;
using cyviRix.Framework.Interfaces;
using cyviRix.Prm.BusinessObject.NonEntityObjects.GenericBusinessObject;

namespace FrameworkBO.Util.DirectMail;

public interface IDirectMessageOutbound
{
    /// <summary>
    /// With saveObjectContextOnSuccess false, saving the message is left to the caller.
    /// </summary>
    void SendOutbound(ObjectContext oc, DirectMailMessage message, IList<DirectMessageOutboundAttachment> outboundAttachments, bool saveObjectContextOnSuccess = true);
}
