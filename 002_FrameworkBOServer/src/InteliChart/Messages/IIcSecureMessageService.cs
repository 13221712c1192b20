/*
 * Creates a message from an IcMessageDto under a given subtype Guid, using the supplied
 * ObjectContext and PayloadContext, and returns an IcCreatePortalMessageResult.
 */
using FrameworkBO.Server.InteliChart.Models;
using cyviRix.FrameworkBO.InteliChart.Models;
using Neo.Core;
using System;

namespace FrameworkBO.Server.InteliChart.Messages
{
    public interface IIcSecureMessageService
    {
        IcCreatePortalMessageResult CreateDralanoMessage(ObjectContext oc, IcMessageDto inputMessage, Guid messageSubType, PayloadContext payloadContext);
    }
}
