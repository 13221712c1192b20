/*
 * Entity recording a status for an email address under an EmailTracking row. It holds a status
 * string, an extension, a note, its creation time and who last changed it; the factory binds it to
 * an ObjectContext.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class EmailStatus : EntityObject
    {
        public DateTime CreatedDateTime { get { return GetValue<DateTime>(); } set { SetValue(value); } }
        public string EmailAddress { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid EmailStatusUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        /// <summary>
        /// The related EmailTracking object is resolved and assigned through the same
        /// EmailTrackingUid column that the Guid property below exposes.
        /// </summary>
        public EmailTracking EmailTracking { get { return GetRelatedObject<EmailTracking>("EmailTrackingUid"); } set { SetRelatedObject("EmailTrackingUid", value); } }
        public Guid EmailTrackingUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid LastModifiedByUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public DateTime LastModifiedDate { get { return GetValue<DateTime>(); } set { SetValue(value); } }
        public string Note { get { return GetValue<string>(); } set { SetValue(value); } }
        /// <summary>
        /// Status and StatusExtension are free strings; no set of allowed values is enforced in
        /// this class.
        /// </summary>
        public string Status { get { return GetValue<string>(); } set { SetValue(value); } }
        public string StatusExtension { get { return GetValue<string>(); } set { SetValue(value); } }
    }

    public class EmailStatusFactory : ObjectFactory<EmailStatus>
    {
        public EmailStatusFactory(ObjectContext context) : base(context) { }
    }
}
