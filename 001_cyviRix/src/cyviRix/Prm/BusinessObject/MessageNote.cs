/*
 * MessageNote is one note on a message: its text, author and creation time. It is tied to the
 * message by MessageUid, which is how Message.MessageNoteMessage lists the notes.
 * MessageNoteFactory binds the generic factory to it for creating and finding notes.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class MessageNote : EntityObject
    {
        public Guid MessageNoteUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Person CreatedBy { get { return GetRelatedObject<Person>("CreatedByUid"); } set { SetRelatedObject("CreatedByUid", value); } }
        public Guid CreatedByUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public DateTime CreatedDateTime { get { return GetValue<DateTime>(); } set { SetValue(value); } }
        public Guid MessageUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string Note { get { return GetValue<string>(); } set { SetValue(value); } }
    }

    public class MessageNoteFactory : ObjectFactory<MessageNote>
    {
        public MessageNoteFactory(ObjectContext context) : base(context) { }
    }
}
