/*
 * Declares storage of email responses tied to an email tracking UID. A response can be created
 * with its content and an optional timestamp override, read by UID, or listed for a tracking UID.
 */
using System;
using System.Collections.Generic;
using cyviRix.Framework;
using cyviRix.FrameworkBO.Repositories.Models;

namespace cyviRix.FrameworkBO.Repositories.Interfaces
{
    public interface IEmailResponseRepository
    {
        EmailResponseDto CreateEmailResponse(Guid emailResponseUid, Guid emailTrackingUid, string responseContent, DateTime? dateTimeOverride = null);

        EmailResponseDto ReadEmailResponse(Guid emailResponseUid);

        List<EmailResponseDto> ReadEmailResponseListByTrackingUid(Guid emailTrackingUid);
    }
}
