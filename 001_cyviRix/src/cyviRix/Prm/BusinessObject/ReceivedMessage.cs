/*
 * Models a received message as an entity that flattens message header, type, urgency and patient
 * name data into one row. Every property is read and written through the EntityObject base's
 * GetValue and SetValue, not through fields of its own. ReceivedMessageFactory ties creation of
 * these objects to an ObjectContext.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ReceivedMessage : EntityObject
    {
        public DateTime CreatedDateTime { get { return GetValue<DateTime>(); } set { SetValue(value); } }
        /// <summary>
        /// Nullable, unlike CreatedDateTime, so it can hold no value at all instead of
        /// default(DateTime).
        /// </summary>
        public DateTime? DateCompleted { get { return GetValue<DateTime?>(); } set { SetValue(value); } }
        public string MessageHeader { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid MessageId { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid MessageSubTypeId { get { return GetValue<Guid>(); } set { SetValue(value); } }
        /// <summary>
        /// MessageTypeId is a string, while MessageId and MessageSubTypeId are Guids, so it has to
        /// be compared as text.
        /// </summary>
        public string MessageTypeId { get { return GetValue<string>(); } set { SetValue(value); } }
        public int MessageUrgencyColorID { get { return GetValue<int>(); } set { SetValue(value); } }
        public bool MessageUrgencyIsDefault { get { return GetValue<bool>(); } set { SetValue(value); } }
        public string MessageUrgencyName { get { return GetValue<string>(); } set { SetValue(value); } }
        public int MessageUrgencyTypeID { get { return GetValue<int>(); } set { SetValue(value); } }
        public string MessageUrgencyUid { get { return GetValue<string>(); } set { SetValue(value); } }
        public string PatientFirstName { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid PatientId { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string PatientLastName { get { return GetValue<string>(); } set { SetValue(value); } }
    }

    public class ReceivedMessageFactory : ObjectFactory<ReceivedMessage>
    {
        public ReceivedMessageFactory(ObjectContext context) : base(context) { }
    }
}
