/*
 * Declares an internal lookup of direct mail messages for one provider, with a new-message flag.
 */
using System;
using System.Collections.Generic;
using cyviRix.Framework.Interfaces;

namespace FrameworkBO.Util.DirectMail.Nitor;

internal interface IDirectMessageInbound
{
	List<DirectMailMessage> GetMessagesByProvider(IDBContext dbContext, Guid providerUid, bool newMessage);
}
