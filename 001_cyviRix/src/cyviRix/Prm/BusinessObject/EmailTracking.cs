/*
 * Entity tracking one email. It holds the address and name, extracts of the subject and body, the
 * full request content, listener details and the last modification time; the factory binds it to
 * an ObjectContext.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class EmailTracking : EntityObject
    {
        public string BodyExtract { get { return GetValue<string>(); } set { SetValue(value); } }
        public string EmailAddress { get { return GetValue<string>(); } set { SetValue(value); } }
        public string EmailName { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid EmailTrackingUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public DateTime LastModifiedDate { get { return GetValue<DateTime>(); } set { SetValue(value); } }
        /// <summary>
        /// ListenerAqn and ListenerArgs are stored as plain strings; nothing in this class reads or
        /// acts on them.
        /// </summary>
        public string ListenerAqn { get { return GetValue<string>(); } set { SetValue(value); } }
        public string ListenerArgs { get { return GetValue<string>(); } set { SetValue(value); } }
        public string RequestContent { get { return GetValue<string>(); } set { SetValue(value); } }
        public string SubjectExtract { get { return GetValue<string>(); } set { SetValue(value); } }
    }

    public class EmailTrackingFactory : ObjectFactory<EmailTracking>
    {
        public EmailTrackingFactory(ObjectContext context) : base(context) { }
    }
}
