/*
 * Declares storage of email statuses linked to a tracking UID and an address. Creation takes an
 * optional timestamp override, and listing is driven by a filter string.
 */
using System;
using System.Collections.Generic;
using cyviRix.FrameworkBO.Repositories.Models;

namespace cyviRix.FrameworkBO.Repositories.Interfaces
{
    public interface IEmailStatusRepository
    {
        EmailStatusDto CreateEmailStatus(Guid emailStatusUid, Guid emailTrackingUid, string emailAddress, string status, string statusExtension, string note, Guid modifiedByUid, DateTime? dateTimeOverride = null);

        EmailStatusDto ReadEmailStatus(Guid emailStatusUid);

        IEnumerable<EmailStatusDto> ReadEmailStatusList(string filter);
    }
}
