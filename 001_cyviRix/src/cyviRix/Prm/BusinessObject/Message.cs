/*
 * Message is a Neo entity for one message: its columns are read and written through
 * GetValue/SetValue, and related rows are reached through the key columns named in quotes. Each
 * message kind keeps its details in a separate entity that refers back to this message, and the
 * ...Message properties expose those entities. AddAssignedToUserOrGroup creates MessageUser rows
 * in the message's own Context. Complete and Uncomplete keep the base Complete flag and the
 * completion date in step. MessageFactory only binds the generic ObjectFactory to Message for a
 * given ObjectContext.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    /// <summary>
    /// Implements both IMessage and IMessageImpl. Its own GetContentAsHtml converts MessageXML with
    /// MessageContentHtml.OfXml, while each detail entity renders its own fields.
    /// </summary>
    public class Message : MessageBase, Interfaces.IMessage, IMessageImpl
    {
        /// <summary>The part's text as HTML.</summary>
        public string GetContentAsHtml() { return MessageContentHtml.OfXml(MessageXML); }

        /// <summary>
        /// Key of the message. AddAssignedToUserOrGroup copies it into every MessageUser row it
        /// creates.
        /// </summary>
        public Guid MessageUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        /// <summary>Assigns the message to a user (or, when no user has that uid, to the user group) by a MessageUser row.</summary>
        public void AddAssignedToUserOrGroup(Guid userOrUserGroupUid)
        {
            // Decides user or group by looking the uid up through UserPRMFactory. Any match counts
            // as a user; no match counts as a group, so an uid that matches neither is stored as a
            // group uid. Callers that already know the kind can skip this lookup by calling the
            // two-argument overload.
            AddAssignedToUserOrGroup(userOrUserGroupUid, new UserPRMFactory(Context).FindObject(userOrUserGroupUid) != null);
        }

        /// <summary>Assigns the message to the user or user group by a MessageUser row.</summary>
        public void AddAssignedToUserOrGroup(Guid userOrUserGroupUid, bool isUser)
        {
            // The row is created in the same Context as this message. Nothing checks for an
            // existing assignment, so two calls with the same uid create two MessageUser objects.
            MessageUser messageUser = Context.CreateObject<MessageUser>();
            // Links the row by key, so MessageUid must already be set when this runs.
            messageUser.MessageUid = MessageUid;
            // Exactly one of UserUid and UserGroupUid is set; the other keeps its default.
            if (isUser)
                messageUser.UserUid = userOrUserGroupUid;
            else
                messageUser.UserGroupUid = userOrUserGroupUid;
        }
        public string AssignedToString { get { return GetValue<string>(); } set { SetValue(value); } }
        public bool AutoComplete { get { return GetValue<bool>(); } set { SetValue(value); } }
        /// <summary>
        /// Related-object properties such as this one get and set the object through the key column
        /// named in quotes, here CompletedByUid.
        /// </summary>
        public Person CompletedBy { get { return GetRelatedObject<Person>("CompletedByUid"); } set { SetRelatedObject("CompletedByUid", value); } }
        public Guid CompletedByUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Person CreatedBy { get { return GetRelatedObject<Person>("CreatedByUid"); } set { SetRelatedObject("CreatedByUid", value); } }
        public Guid CreatedByUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        /// <summary>
        /// CreatedDate and CreatedDateTime are separate values, and nothing in this class fills
        /// either of them.
        /// </summary>
        public DateTime CreatedDate { get { return GetValue<DateTime>(); } set { SetValue(value); } }
        public DateTime CreatedDateTime { get { return GetValue<DateTime>(); } set { SetValue(value); } }
        public DateTime DateCompleted { get { return GetValue<DateTime>(); } set { SetValue(value); } }
        /// <summary>
        /// Reads and writes the column named DateCompleted as a nullable value, so a message that
        /// is not complete can carry null. Complete and Uncomplete go through this property, not
        /// through DateCompleted.
        /// </summary>
        public DateTime? DateCompletedNull { get { return GetValue<DateTime?>("DateCompleted"); } set { SetValue(value, "DateCompleted"); } }
        public DateTime DateToBeCompleted { get { return GetValue<DateTime>(); } set { SetValue(value); } }
        public string ExternalMessageId { get { return GetValue<string>(); } set { SetValue(value); } }
        /// <summary>The name under which a user keeps the general note type of a message type (Phone, Task) among the GeneralNoteType settings.</summary>
        public static string GetGeneralNoteTypeName(string messageType) { return messageType; }
        public string Header { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid LastModifiedByUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public DateTime LastModifiedDate { get { return GetValue<DateTime>(); } set { SetValue(value); } }
        public Guid LastReadByUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        /// <summary>
        /// Each single-object inverse property below looks up the detail entity that refers back to
        /// this message through the column named in quotes.
        /// </summary>
        public MessageAA MessageAAMessage { get { return GetInverseObject<MessageAA>("MessageUid"); } }
        public MessageAN MessageANMessage { get { return GetInverseObject<MessageAN>("MessageUid"); } }
        public MessageClaimError MessageClaimErrorMessage { get { return GetInverseObject<MessageClaimError>("MessageUid"); } }
        public MessageCollection MessageCollectionMessage { get { return GetInverseObject<MessageCollection>("MessageUid"); } }
        public string MessageDataXML { get { return GetValue<string>(); } set { SetValue(value); } }
        public MessageERxRefillRequest MessageERxRefillRequestMessage { get { return GetInverseObject<MessageERxRefillRequest>("MessageUid"); } }
        public MessageHL7 MessageHL7Message { get { return GetInverseObject<MessageHL7>("MessageUid"); } }
        public MessageInstantMessage MessageInstantMessageMessage { get { return GetInverseObject<MessageInstantMessage>("MessageUid"); } }
        /// <summary>
        /// Unlike the single inverse properties, this returns every MessageNote attached to the
        /// message, as a list.
        /// </summary>
        public IEntityObjectList<MessageNote> MessageNoteMessage { get { return GetRelatedObjects<MessageNote>("MessageUid"); } }
        public MessagePatientLabOrder MessagePatientLabOrderMessage { get { return GetInverseObject<MessagePatientLabOrder>("MessageUid"); } }
        public MessageRx MessageRxMessage { get { return GetInverseObject<MessageRx>("MessageUid"); } }
        public MessageRxRefill MessageRxRefillMessage { get { return GetInverseObject<MessageRxRefill>("MessageUid"); } }
        public ListMessageStatus MessageStatus { get { return GetRelatedObject<ListMessageStatus>("MessageStatusUid"); } set { SetRelatedObject("MessageStatusUid", value); } }
        public Guid MessageStatusUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public ListMessageSubType MessageSubType { get { return GetRelatedObject<ListMessageSubType>("MessageSubTypeUid"); } set { SetRelatedObject("MessageSubTypeUid", value); } }
        public Guid MessageSubTypeUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public MessageSurvey MessageSurveyMessage { get { return GetInverseObject<MessageSurvey>("MessageUid"); } }
        public MessageTC MessageTCMessage { get { return GetInverseObject<MessageTC>("MessageTCUid"); } }
        public MessageTask MessageTaskMessage { get { return GetInverseObject<MessageTask>("MessageUid"); } }
        public ListMessageType MessageType { get { return GetRelatedObject<ListMessageType>("MessageTypeUid"); } set { SetRelatedObject("MessageTypeUid", value); } }
        public Guid MessageTypeUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public ListMessageUrgency MessageUrgency { get { return GetRelatedObject<ListMessageUrgency>("MessageUrgencyUid"); } set { SetRelatedObject("MessageUrgencyUid", value); } }
        public Guid MessageUrgencyUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        /// <summary>
        /// Holds the assignment rows created by AddAssignedToUserOrGroup.
        /// </summary>
        public IEntityObjectList<MessageUser> MessageUserMessage { get { return GetRelatedObjects<MessageUser>("MessageUid"); } }
        /// <summary>
        /// The source that GetContentAsHtml renders for the message itself.
        /// </summary>
        public string MessageXML { get { return GetValue<string>(); } set { SetValue(value); } }
        public MessageeRxEligibility MessageeRxEligibilityMessage { get { return GetInverseObject<MessageeRxEligibility>("MessageUid"); } }
        public MessageeRxMedicationHistory MessageeRxMedicationHistoryMessage { get { return GetInverseObject<MessageeRxMedicationHistory>("MessageUid"); } }
        public Guid ParentMessageUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Person Person { get { return GetRelatedObject<Person>("PersonUid"); } set { SetRelatedObject("PersonUid", value); } }
        public Guid PersonUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public bool StrikeOut { get { return GetValue<bool>(); } set { SetValue(value); } }
        /// <summary>
        /// Clears the base flag and the completion date but leaves CompletedByUid unchanged, so it
        /// still names the last user who completed the message.
        /// </summary>
        public void Uncomplete() { base.Complete = false; DateCompletedNull = null; }
        /// <summary>Marks the message completed by the user, now; true once it is complete.</summary>
        public bool Complete(Guid completedByUid)
        {
            base.Complete = true;
            CompletedByUid = completedByUid;
            // The completion time is taken from DateTime.UtcNow, so it is stored in UTC, not local
            // time.
            DateCompletedNull = DateTime.UtcNow;
            // Returns the flag read back from the base class, not a constant true.
            return base.Complete;
        }
        public Visit Visit { get { return GetRelatedObject<Visit>("VisitUid"); } set { SetRelatedObject("VisitUid", value); } }
        public Guid VisitUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
    }

    /// <summary>
    /// Calling code creates or finds Message objects through a factory built on a specific
    /// ObjectContext.
    /// </summary>
    public class MessageFactory : ObjectFactory<Message>
    {
        public MessageFactory(ObjectContext context) : base(context) { }
    }
}
