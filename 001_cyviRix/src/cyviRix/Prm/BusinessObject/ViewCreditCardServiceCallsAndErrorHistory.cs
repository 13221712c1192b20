/*
 * Entity object joining a credit card service call with its error log entry. It holds the calling
 * user's login and name, the remote session, the submit and response times, the error code and
 * messages, and the endpoint, module and method that were called. It declares no factory and no
 * behavior; every property simply reads and writes through GetValue and SetValue.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ViewCreditCardServiceCallsAndErrorHistory : EntityObject
    {
        /// <summary>
        /// A uid of its own, kept apart from CreditCardServiceCallUid and ErrorLogUid.
        /// </summary>
        public Guid ViewCreditCardServiceCallsAndErrorHistoryUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid CreditCardServiceCallUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid ErrorLogUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid UserPrmPersonUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string UserPrmLoginName { get { return GetValue<string>(); } set { SetValue(value); } }
        public string UserPrmLastName { get { return GetValue<string>(); } set { SetValue(value); } }
        public string UserPrmFirstName { get { return GetValue<string>(); } set { SetValue(value); } }
        public string RemoteSessionId { get { return GetValue<string>(); } set { SetValue(value); } }
        /// <summary>
        /// SubmitDate is the one nullable date here. SubmitDateTime, ResponseDateTime and
        /// LastModifiedDate are plain DateTime and cannot carry null.
        /// </summary>
        public DateTime? SubmitDate { get { return GetValue<DateTime?>(); } set { SetValue(value); } }
        public DateTime SubmitDateTime { get { return GetValue<DateTime>(); } set { SetValue(value); } }
        public DateTime ResponseDateTime { get { return GetValue<DateTime>(); } set { SetValue(value); } }
        public DateTime LastModifiedDate { get { return GetValue<DateTime>(); } set { SetValue(value); } }
        /// <summary>
        /// Two message strings, DisplayErrorMessage and ErrorMessage, are kept beside the integer
        /// ErrorCode.
        /// </summary>
        public string DisplayErrorMessage { get { return GetValue<string>(); } set { SetValue(value); } }
        public string ErrorMessage { get { return GetValue<string>(); } set { SetValue(value); } }
        public int ErrorCode { get { return GetValue<int>(); } set { SetValue(value); } }
        public string DralanoEndPointName { get { return GetValue<string>(); } set { SetValue(value); } }
        public string ServiceEndPointName { get { return GetValue<string>(); } set { SetValue(value); } }
        public string ModuleName { get { return GetValue<string>(); } set { SetValue(value); } }
        public string ServiceMethodCall { get { return GetValue<string>(); } set { SetValue(value); } }
    }
}
