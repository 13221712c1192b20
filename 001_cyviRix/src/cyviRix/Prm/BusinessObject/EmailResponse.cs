/*
 * Entity storing response content recorded against a tracked email, keyed by EmailResponseUid. It
 * is linked to its EmailTracking row only by the bare EmailTrackingUid and carries its creation
 * time.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class EmailResponse : EntityObject
    {
        public DateTime CreatedDateTime { get { return GetValue<DateTime>(); } set { SetValue(value); } }
        public Guid EmailResponseUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid EmailTrackingUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string ResponseContent { get { return GetValue<string>(); } set { SetValue(value); } }
    }

    public class EmailResponseFactory : ObjectFactory<EmailResponse>
    {
        public EmailResponseFactory(ObjectContext context) : base(context) { }
    }
}
