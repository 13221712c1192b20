/*
 * One history row combining a service call with its error details. It holds the call and error-log
 * uids, the endpoint names, the error code, messages, module and method, and the remote session
 * id. It also holds the submitting user's person uid, names and login, and the submit, response
 * and last-modified times. SubmitDate and SubmitDateTime are both DateTimes.
 */
using System;

namespace FrameworkBO.Util.CreditCard
{
    public class ServiceCallsAndErrorHistoryResponseType
    {
        public string CreditCardServiceCallUid { get; set; }
        public string DisplayErrorMessage { get; set; }
        public string DralanoEndPointName { get; set; }
        public int ErrorCode { get; set; }
        public string ErrorLogUid { get; set; }
        public string ErrorMessage { get; set; }
        public string ErrorModuleName { get; set; }
        public string ErrorServiceMethodCall { get; set; }
        public DateTime LastModifiedDate { get; set; }
        public string RemoteSessionId { get; set; }
        public DateTime ResponseDateTime { get; set; }
        public string ServiceEndPointName { get; set; }
        public DateTime SubmitDate { get; set; }
        public DateTime SubmitDateTime { get; set; }
        public string UserPrmFirstName { get; set; }
        public string UserPrmLastName { get; set; }
        public string UserPrmLoginName { get; set; }
        public string UserPrmPersonUid { get; set; }
    }
}
