/*
 * Entity logging one credit card service call. It holds the service endpoint name with its in and
 * out arguments, a second endpoint name and argument pair for Dralano, the response message, and
 * the submit and response times. It also records the user, remote session and last modifier.
 * CreditCardServiceCallFactory binds the type to an ObjectContext.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class CreditCardServiceCall : EntityObject
    {
        public Guid CreditCardServiceCallUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        /// <summary>
        /// The Dralano name and arguments are held apart from the ServiceCall name and arguments
        /// below; both sets are plain strings, with no parsing done here.
        /// </summary>
        public string DralanoEndPointName { get { return GetValue<string>(); } set { SetValue(value); } }
        public string DralanoInArgs { get { return GetValue<string>(); } set { SetValue(value); } }
        public string DralanoOutArgs { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid LastModifiedByUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public DateTime LastModifiedDate { get { return GetValue<DateTime>(); } set { SetValue(value); } }
        public string RemoteSessionId { get { return GetValue<string>(); } set { SetValue(value); } }
        public DateTime ResponseDateTime { get { return GetValue<DateTime>(); } set { SetValue(value); } }
        public string ResponseMessage { get { return GetValue<string>(); } set { SetValue(value); } }
        public string ServiceCallInArgs { get { return GetValue<string>(); } set { SetValue(value); } }
        public string ServiceCallOutArgs { get { return GetValue<string>(); } set { SetValue(value); } }
        public string ServiceEndPointName { get { return GetValue<string>(); } set { SetValue(value); } }
        /// <summary>
        /// SubmitDate and SubmitDateTime are independent values, as in CreditCardErrorLog, and
        /// neither is derived from the other.
        /// </summary>
        public DateTime SubmitDate { get { return GetValue<DateTime>(); } set { SetValue(value); } }
        public DateTime SubmitDateTime { get { return GetValue<DateTime>(); } set { SetValue(value); } }
        public Guid UserPRMUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
    }

    public class CreditCardServiceCallFactory : ObjectFactory<CreditCardServiceCall>
    {
        public CreditCardServiceCallFactory(ObjectContext context) : base(context) { }
    }
}
