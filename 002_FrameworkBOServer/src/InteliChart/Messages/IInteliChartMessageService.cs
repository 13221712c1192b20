/*
 * Lists its supported message subtype Guids and creates a message from a
 * PremiumPortalPatientInputMessageDto. Unlike IIcSecureMessageService.CreateDralanoMessage, it is
 * passed no subtype and no PayloadContext.
 */
using cyviRix.FrameworkBO.DravaTo.Models;
using FrameworkBO.Server.InteliChart.Models;
using cyviRix.FrameworkBO.InteliChart.Models;
using Neo.Core;
using System;
using System.Collections.Generic;

namespace FrameworkBO.Server.InteliChart.Messages
{
    public interface IInteliChartMessageService
    {
        IEnumerable<Guid> GetSupportedUpdateMessageSubTypes();
        IcCreatePortalUpdateMessageResult CreateDralanoMessage(ObjectContext oc, PremiumPortalPatientInputMessageDto inputMessage);
    }
}
