/*
 * Declares storage of email tracking records. A record is created with listener, subject and body
 * extracts, request content and recipient. Records can be read by UID or filter, or the last one
 * for an address can be fetched.
 */
using System;
using System.Collections.Generic;
using cyviRix.FrameworkBO.Repositories.Models;

namespace cyviRix.FrameworkBO.Repositories.Interfaces
{
    public interface IEmailTrackingRepository
    {
        EmailTrackingDto CreateEmailTracking(Guid emailTrackingUid, string listenerAqn, string listenerArgs, string subjectExtract, string bodyExtract, string requestContent, string emailName, string emailAddress);

        EmailTrackingDto ReadEmailTracking(Guid emailTrackingUid);

        IEnumerable<EmailTrackingDto> ReadEmailTrackingList(string filter);

        EmailTrackingDto ReadEmailTrackingLastRecord(string emailAddress);
    }
}
