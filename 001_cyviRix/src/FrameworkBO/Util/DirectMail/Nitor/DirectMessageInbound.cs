/*
 * Fills the IDirectMessageInbound slot for this namespace; given a database context, a provider id
 * and a new-message flag, it is declared to return DirectMailMessage objects.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using cyviRix.Framework.Interfaces;

namespace FrameworkBO.Util.DirectMail.Nitor
{
    public class DirectMessageInbound : IDirectMessageInbound
    {
        public List<DirectMailMessage> GetMessagesByProvider(IDBContext dbContext, Guid providerUid, bool isNewMessage)
        {
            throw new NotImplementedException("DirectMessageInbound.GetMessagesByProvider");
        }

        private DirectMailMessage GetMessage(XmlDocument doc)
        {
            return null;
        }
    }
}
