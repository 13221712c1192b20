/*
 * One error log entry linking RemoteSessionId and UserPRMUid to the module and its inputs, the
 * service method and endpoint, error texts, stack trace, and submit and modification times.
 */
using System;

namespace FrameworkBO.Util.CreditCard
{
    public class CreditCardErrorLogResponseType
    {
        /// <summary>
        /// DisplayErrorMessage, ErrorMessage and ExceptionMessage are three separate texts, and
        /// ErrorCode is a string.
        /// </summary>
        public string DisplayErrorMessage { get; set; }
        public string ErrorCode { get; set; }
        public string ErrorLogUid { get; set; }
        public string ErrorMessage { get; set; }
        public string ExceptionMessage { get; set; }
        public string LastModifiedByUid { get; set; }
        public DateTime LastModifiedDate { get; set; }
        public string LastServiceCallUid { get; set; }
        public string LastServiceEndPointName { get; set; }
        public string ModuleInArgs { get; set; }
        public string ModuleName { get; set; }
        public string RemoteSessionId { get; set; }
        public string ResponseMessage { get; set; }
        public string ServiceMethodCall { get; set; }
        public string StackTrace { get; set; }
        public DateTime SubmitDate { get; set; }
        public DateTime SubmitDateTime { get; set; }
        public string UserPRMUid { get; set; }
    }
}
