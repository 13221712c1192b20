/*
 * Filters for service-call and error history: a call id, a remote session id, a user, and a
 * submit-date window. Two flags choose whether errors are included or only errors are returned.
 * Unset dates read as DateTime.MinValue.
 */
using System;

namespace FrameworkBO.Util.CreditCard
{
    public class GetServiceCallsAndErrorHistoryRequestType
    {
        public string CreditCardServiceCallUid { get; set; }
        public bool IncludeErrors { get; set; }
        public bool IncludeOnlyErrors { get; set; }
        public string RemoteSessionId { get; set; }
        public DateTime SubmitDateEnd { get; set; }
        public DateTime SubmitDateStart { get; set; }
        public string UserPrmPersonUid { get; set; }
    }
}
