/*
 * One service call log entry: the call's in and out arguments and endpoint, the matching Dralano
 * arguments and endpoint, session and user ids, and submit, response and modification times.
 */
using System;

namespace FrameworkBO.Util.CreditCard
{
    public class CreditCardServiceCallResponseType
    {
        public string CreditCardServiceCallUid { get; set; }
        public string DralanoEndPointName { get; set; }
        public string DralanoInArgs { get; set; }
        public string DralanoOutArgs { get; set; }
        public string LastModifiedByUid { get; set; }
        public DateTime LastModifiedDate { get; set; }
        public string RemoteSessionId { get; set; }
        public DateTime ResponseDateTime { get; set; }
        public string ServiceCallInArgs { get; set; }
        public string ServiceCallOutArgs { get; set; }
        public string ServiceEndPointName { get; set; }
        /// <summary>
        /// SubmitDate and SubmitDateTime are both DateTime values, kept as separate members.
        /// </summary>
        public DateTime SubmitDate { get; set; }
        public DateTime SubmitDateTime { get; set; }
        public string UserPRMUid { get; set; }
    }
}
