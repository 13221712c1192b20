/*
 * Entity recording a credit card error. It holds the error code with both a raw and a display
 * message, the exception message and stack trace, and the module with its input arguments and the
 * service method called. It ties the error to the last service call and endpoint, the user, the
 * remote session and the last modifier. CreditCardErrorLogFactory binds the type to an
 * ObjectContext.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class CreditCardErrorLog : EntityObject
    {
        public string DisplayErrorMessage { get { return GetValue<string>(); } set { SetValue(value); } }
        public string ErrorCode { get { return GetValue<string>(); } set { SetValue(value); } }
        /// <summary>
        /// The key is ErrorLogUid rather than a name built from the type, unlike most keys in this
        /// namespace.
        /// </summary>
        public Guid ErrorLogUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string ErrorMessage { get { return GetValue<string>(); } set { SetValue(value); } }
        public string ExceptionMessage { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid LastModifiedByUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public DateTime LastModifiedDate { get { return GetValue<DateTime>(); } set { SetValue(value); } }
        /// <summary>
        /// Kept as a bare Guid; no related-object property in this class resolves it to a row.
        /// </summary>
        public Guid LastServiceCallUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string LastServiceEndPointName { get { return GetValue<string>(); } set { SetValue(value); } }
        /// <summary>
        /// Stored as a single string; any structure in the module arguments is left to whoever
        /// writes and reads it.
        /// </summary>
        public string ModuleInArgs { get { return GetValue<string>(); } set { SetValue(value); } }
        public string ModuleName { get { return GetValue<string>(); } set { SetValue(value); } }
        public string RemoteSessionId { get { return GetValue<string>(); } set { SetValue(value); } }
        public string ResponseMessage { get { return GetValue<string>(); } set { SetValue(value); } }
        public string ServiceMethodCall { get { return GetValue<string>(); } set { SetValue(value); } }
        public string StackTrace { get { return GetValue<string>(); } set { SetValue(value); } }
        /// <summary>
        /// SubmitDate and SubmitDateTime are separate stored values; nothing in this class keeps
        /// them in step.
        /// </summary>
        public DateTime SubmitDate { get { return GetValue<DateTime>(); } set { SetValue(value); } }
        public DateTime SubmitDateTime { get { return GetValue<DateTime>(); } set { SetValue(value); } }
        public Guid UserPRMUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
    }

    public class CreditCardErrorLogFactory : ObjectFactory<CreditCardErrorLog>
    {
        public CreditCardErrorLogFactory(ObjectContext context) : base(context) { }
    }
}
