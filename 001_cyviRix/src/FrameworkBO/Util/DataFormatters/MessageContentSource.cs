/*
 * Turns one message, or a message and its related messages, into XML elements on an XmlTextWriter,
 * and finds the message uids that belong to a patient. Load first calls LoadData, which stores the
 * main message in the message field and, when not using context objects, the whole fetched list in
 * messages. FormatElements then writes the elements, calling FormatMessageElements once per
 * message. The message field is reused as the "current" message during that walk. Navigate is
 * separate: it turns a space-delimited query specification into a qualifier and returns matching
 * uids, newest first.
 */
using System;
using System.Xml;
using System.Text;
using System.Data.SqlClient;
using System.Collections;
using System.Collections.Generic;
using Neo.Core;
using cyviRix.Prm.BusinessObject;
using cyviRix.Framework.Util;
using cyviRix.Framework.Xml;
using cyviRix.FrameworkBO.Util.ChartAccess;

namespace FrameworkBO.Util.DataFormatters
{
    public class MessageContentSource : ContentSourceBase
    {
        #region private/protected
        /// <summary>
        /// The message currently being formatted: the main message after LoadData, then each child
        /// in turn during FormatElements.
        /// </summary>
        private cyviRix.Prm.BusinessObject.Message message;
        /// <summary>
        /// The full result of the "LoadMessageCS" fetch; when it holds more than one entry the
        /// extras are written as child messages. Stays null when messages are taken from the
        /// context.
        /// </summary>
        private IEntityObjectList<cyviRix.Prm.BusinessObject.Message> messages;
        /// <summary>
        /// Field list handed on unchanged to the nested ProviderContentSource when task provider
        /// details are written.
        /// </summary>
        private string requestedFields;

        /// <summary>
        /// Query-specification tokens. Each begins with a space, so a match needs a separator
        /// before it. Tokens ending in "=" carry a value that runs to the next space. Tokens ending
        /// in a space are bare flags.
        /// </summary>
        private const string maxAllowedQuery = " MaxAllowed=";
        private const string dateRangeQuery = " DateRange=";
        private const string createdByCurrentUserOnly = " CreatedCurrentOnly ";
        private const string createdByList = " CreatedUsers=";
        private const string assignedToCurrentUserOnly = " AssignedCurrentOnly ";
        private const string assignedList = " AssignedUsers=";
        private const string includeStriken = " IncludeStriken ";
        private const string messageTypeQuery = " MessageTypeUid=";
        private const string messageSubTypeQuery = " MessageSubTypeUid=";

        /// <summary>
        /// When true, FormatMessageElements wraps its output in its own Message element. When
        /// false, it writes straight into an element the caller has already opened.
        /// </summary>
        private bool needMessageElement = true;

        /// <summary>
        /// Names of elements written outside FieldNames; MessageNotes names the element that holds
        /// the structured notes collection.
        /// </summary>
        protected enum UnPublishedFields
        {
            MessageNotes,
        }
        #endregion   
        #region Enums

        /// <summary>
        /// Each member's ToString() is used as the XML element name for that field, so renaming a
        /// member renames the output element.
        /// </summary>
        public enum FieldNames  // fields supported on all messages. Specific ones per message given below.
        {
            Type,
            SubType,
            Header,
            CreatedByNames,
            CreatedOnDate,
            Urgency,
            Status,
            ToBeCompletedDate,
            CompletedDate,
            CompletedByNames,
            RelatedVisitDate,
            Text,
            AssignedTo,

            // Task
            CPODate,
            CPOMinutes,
            CPOApproved,
            Notes,
        }

        #endregion
        #region ContentSource Overrides

        public MessageContentSource()
        {
        }
        /// <summary>
        /// Nested form. It writes into the caller's writer under the caller's prefix with
        /// needMessageElement false, so a single message adds its fields to whatever element is
        /// open. If the fetch returns several messages, FormatElements still opens its own Message
        /// element.
        /// </summary>
        public override void Load(XmlTextWriter inWriter, String prefix, ObjectContext context,
         String fieldsRequestedDocument, Guid messageUid, String data, string fieldParameters)
        {
            writer = inWriter;
            Prefix = prefix;

            // The context is only adopted when none is set yet, so the first context given to this
            // instance is used for all later calls.
            if (objectContext == null) objectContext = context;
            if (LoadData(objectContext, messageUid, fieldsRequestedDocument))
            {
                requestedFields = fieldsRequestedDocument;
                needMessageElement = false;
                FormatElements();
            }
        }
        /// <summary>
        /// Stand-alone form. It starts a fresh output through InitializeOutput and wraps each
        /// message in its own Message element; the result is read back through Save. Nothing is
        /// written when LoadData finds no message.
        /// </summary>
        public override void Load(ObjectContext context, String fieldsRequestedDocument, Guid messageUid, String data, string fieldParameters)
        {
            if (objectContext == null) objectContext = context;
            if (LoadData(objectContext, messageUid, fieldsRequestedDocument))
            {
                InitializeOutput();
                needMessageElement = true;
                FormatElements();
            }
        }
        /// <summary>
        /// Returns an empty string when no writer was ever set up, for example when neither Load
        /// found its message.
        /// </summary>
        public override string Save()
        {
            if (writer == null) return "";
            return TerminateOutput();
        }
        /// <summary>
        /// Returns an empty list unless fromRootObject is "Patient". Otherwise it returns that
        /// patient's message uids, newest first, capped by MaxAllowed. Any conditions recognised in
        /// querySpecification are ANDed onto the patient clause.
        /// </summary>
        public override List<Guid> Navigate(ObjectContext context, string fromRootObject, Guid fromUid,
                            string querySpecification, RestrictedPatient restrictedPatientInfo)
        {
            StringBuilder msgquery = new StringBuilder();

            // With no MaxAllowed token, every matching message is returned.
            int maxnum = int.MaxValue;
            if (objectContext == null) objectContext = context ;
            if (querySpecification.Contains(maxAllowedQuery))
            {
                int pos1 = querySpecification.IndexOf(maxAllowedQuery);
                int pos2 = -1;
                // The value is only parsed when the token is not at position 0 and a space follows
                // it. Otherwise maxnum stays at int.MaxValue.
                if (pos1 > 0)
                {
                    pos1 += maxAllowedQuery.Length;
                    pos2 = querySpecification.IndexOf(' ', pos1);
                }
                if (pos2 > 0)
                {
                    maxnum = int.Parse(querySpecification.Substring(pos1, pos2 - pos1));
                }
                // removed the terminator from right end and assume the rest to act as query
                msgquery.Append(querySpecification.Substring(0, pos1 - maxAllowedQuery.Length) + " )");
                if (msgquery.ToString() == "( )") msgquery.Length = 0;
            }
            if (querySpecification.Contains(messageTypeQuery))
            {
                // Skipped when the text kept in the MaxAllowed step already holds the type terms.
                if (!msgquery.ToString().Contains(messageTypeQuery))
                {
                    int pos = querySpecification.IndexOf(messageTypeQuery);
                    // Takes the span from the first MessageTypeUid= to the end of the last one's
                    // value, so several type terms and whatever lies between them are copied as
                    // one block.
                    int lastPos = querySpecification.LastIndexOf(messageTypeQuery);
                    int endPos = querySpecification.IndexOf(" ", lastPos + messageTypeQuery.Length);
                    if (endPos < 0) endPos = querySpecification.Length;
                    if (msgquery.Length > 0) msgquery.Append(" AND ");
                    msgquery.Append(querySpecification.Substring(pos, endPos - pos));
                }
            }
            if (querySpecification.Contains(messageSubTypeQuery))
            {
                int pos = querySpecification.IndexOf(messageSubTypeQuery);
                int lastPos = querySpecification.LastIndexOf(messageSubTypeQuery);
                int endPos = querySpecification.IndexOf(" ", lastPos + messageSubTypeQuery.Length);
                if (endPos < 0) endPos = querySpecification.Length;
                if (msgquery.Length > 0) msgquery.Append(" AND ");
                // Same span rule as for message types, but wrapped in parentheses so it can follow
                // an AND.
                msgquery.Append("( " + querySpecification.Substring(pos, endPos - pos)+ " )");
            }
            // Outer bounds used when the date range leaves one end open; TimespanCalculator
            // returns null for a missing start or end.
            DateTime startDate = new DateTime(1901, 1, 1);
            DateTime endDate = new DateTime(9999, 12, 31);
            if (querySpecification.Contains(dateRangeQuery))
            {
                int pos1 = querySpecification.IndexOf(dateRangeQuery);
                // The range text is read from the description= attribute after the DateRange
                // token. 12 is the length of "description=", and the text runs to the next double
                // quote.
                int pos2 = querySpecification.IndexOf("description=", pos1 + dateRangeQuery.Length + 1);
                pos2 += 12;
                int pos3 = querySpecification.IndexOf('"', pos2);
                string dateRange = querySpecification.Substring(pos2, pos3 - pos2).Trim();
                // 6 is the length of "&quot;", so these two steps strip one escaped quote from
                // each end.
                if (dateRange.StartsWith("&quot;"))
                    dateRange = dateRange.Substring(6);
                if (dateRange.EndsWith("&quot;"))
                    dateRange = dateRange.Substring(0, dateRange.Length - 6);
                dateRange = XmlLib.Unescape(dateRange);
                // must make sure the nested & rep is unescaped too
                dateRange = XmlLib.Unescape(dateRange);

                TimespanCalculator timespan = new TimespanCalculator(dateRange);
                DateTime? calendarDate;
                calendarDate = timespan.StartDate;
                if (calendarDate != null)
                    startDate = ((DateTime)calendarDate);
                calendarDate = timespan.EndDate;
                if (calendarDate != null)
                    endDate = ((DateTime)calendarDate);

                if (msgquery.Length > 0) msgquery.Append(" AND ");
                msgquery.Append("( CreatedDateTime >= '" + startDate.ToString(dateFormatNumbers) +
                                "' AND CreatedDateTime <= '" + endDate.ToString(dateFormatNumbers) + "' )");
            }
            // Creator filtering is only added when CreatedCurrentOnly is absent.
            if (!querySpecification.Contains(createdByCurrentUserOnly))
            {
                if (querySpecification.Contains(createdByList))
                {
                    int pos1 = querySpecification.IndexOf(createdByList) + createdByList.Length;
                    int pos2 = querySpecification.IndexOf(" ", pos1);
                    if (pos2 < 0) pos2 = querySpecification.Length;
                    if (msgquery.Length > 0) msgquery.Append(" AND");
                    // Braces around each uid become single quotes, so "{a},{b}" becomes 'a','b'
                    // inside the IN list.
                    msgquery.Append(" CreatedByUid IN (" + querySpecification.Substring(pos1, pos2 - pos1).Replace("{", "'").Replace("}", "'") + ") ");
                }
            }
            // The assignment filter is likewise only added when AssignedCurrentOnly is absent.
            if (!querySpecification.Contains(assignedToCurrentUserOnly))
            {
                if (querySpecification.Contains(assignedList))
                {
                    int pos1 = querySpecification.IndexOf(assignedList) + assignedList.Length;
                    int pos2 = querySpecification.IndexOf(" ", pos1);
                    if (pos2 < 0) pos2 = querySpecification.Length;
                    if (msgquery.Length > 0) msgquery.Append(" AND");
                    string query = querySpecification.Substring(pos1, pos2 - pos1).Replace("{", "'").Replace("}", "'");
                    // The same uid list is matched against both assigned users and assigned user
                    // groups, so a message assigned to either kind counts.
                    msgquery.Append("(MessageUserMessage.UserUid IN (" + query + ") OR MessageUserMessage.UserGroupUid IN (" + query + ") ) ");
                }
            }
            // Struck-out messages are excluded unless IncludeStriken is present.
            if (!querySpecification.Contains(includeStriken))
            {
                if (msgquery.Length > 0) msgquery.Append(" AND");
                msgquery.Append(" StrikeOut = 0 ");
            }

            List<Guid> referrals = new List<Guid>() ;

            if (fromRootObject == "Patient")
            {
                MessageFactory messageFactory = new MessageFactory(objectContext);
                // {0} is filled with fromUid by Qualifier.Format or by the factory's Find.
                string query = "PersonUid = {0}";
                IEntityObjectList<Message> rxmsgs;
                if (msgquery.Length > 0)
                {
                    query += " AND " + msgquery.ToString();

                    FetchSpecification fs = new FetchSpecification(typeof(Message));
                    fs.Qualifier = Qualifier.Format(query, new object[] { fromUid });
                    rxmsgs = (IEntityObjectList<Message>)objectContext.GetObjects(fs, false, GetObjectsRules.Default, -1);
                }
                else rxmsgs = messageFactory.Find(query, new object[] { fromUid });
                // Sorting newest first before the loop means the MaxAllowed cap keeps the most
                // recent messages.
                if (rxmsgs != null && rxmsgs.Count > 1)
                    rxmsgs.Sort("CreatedDateTime", SortDirection.Descending);

                foreach (Message msg in rxmsgs)
                {
                    referrals.Add(msg.MessageUid);
                    if (referrals.Count >= maxnum) break;
                }
            }
            return referrals ;
        }

        /// <summary>
        /// Returns false when the requested message cannot be found. In that case Load writes
        /// nothing.
        /// </summary>
        private bool LoadData(ObjectContext context, Guid messageUid, string fields)
        {
            if (objectContext == null) objectContext = context;
            
            // Context mode reads a single message from the context's table and never fills
            // messages, so FormatElements writes no child messages.
            if (UseContextObjects)
            {
                message = objectContext.GetObjectFromTable<cyviRix.Prm.BusinessObject.Message>(messageUid, ObjectContext.LoadRules.Default);
                if (message == null) return false;
            }
            else
            {
                message = null;

                MessageFactory messageFactory = new MessageFactory(objectContext);
                // The fetch can return more rows than the requested message. The loop below picks
                // out the one whose uid matches, and the rest become children in FormatElements.
                messages = messageFactory.FetchEntityList("LoadMessageCS",
                                new object[] { "@guid", messageUid });
                if (messages == null || messages.Count < 1 ) return false;
                foreach (Message msg in messages)
                    if (msg.MessageUid == messageUid)
                    {
                        message = msg;
                        break;
                    }
                if (message == null) return false;
            }
            return true;
        }

        #endregion

        #region Data Formatting
        /// <summary>
        /// With more than one fetched message, the output is a Message element for the main
        /// message. It contains the main message's fields and then a ChildMessages element with one
        /// Message element per other message. Otherwise only the current message is written. Relies
        /// on LoadData having set message to the main message.
        /// </summary>
        protected void FormatElements()
        {
            if (messages != null && messages.Count > 1)
            {
                // first see whether the main message is in the list; if so find it, else need to create one 
                Guid mainMessageUid = message.MessageUid ;

                // Set to false so FormatMessageElements does not open a second Message inside the
                // one just written.
                needMessageElement = false;
                writer.WriteStartElement("Message");
                writer.WriteAttributeString("MessageUid", message.MessageUid.ToString());
                FormatMessageElements();
                writer.WriteStartElement("ChildMessages");
                // Children each need their own Message element inside ChildMessages.
                needMessageElement = true;
                foreach (Message msg in messages)
                {
                    if (msg.MessageUid != mainMessageUid)
                    {
                        // Overwrites the field, so after this loop message refers to the last
                        // child, not the main message.
                        message = msg;
                        FormatMessageElements();
                    }
                }
                writer.WriteEndElement();
                writer.WriteEndElement();
            }
            else FormatMessageElements();
        }

        /// <summary>
        /// Writes the fields of the message in the message field, in a fixed order. Each reference
        /// or text field is only emitted when present; the date fields are always written.
        /// </summary>
        private void FormatMessageElements()
        {
            if (needMessageElement)
            {
                writer.WriteStartElement("Message");
                writer.WriteAttributeString("MessageUid", message.MessageUid.ToString());
            }
            if (message.MessageType != null)
                FormatElement(FieldNames.Type.ToString(), message.MessageType.Name);
            if (message.MessageSubType != null)
                FormatElement(FieldNames.SubType.ToString(), message.MessageSubType.Name);
            // A struck-out message always gets a Header element: the strike-out notice comes
            // first, followed by the header text when there is one.
            if (message.Header != null || message.StrikeOut)
            {
                string text = "";
                if (message.StrikeOut)
                    text += " This message has been struck from the patient's record. <newline/>" ;
                if (message.Header != null)
                   text += message.Header ;
                FormatElement(FieldNames.Header.ToString(), text );
            }
            if (message.CreatedBy != null)
                FormatName("CreatedBy", message.CreatedBy);
            FormatDateNode(FieldNames.CreatedOnDate.ToString(), message.CreatedDateTime);
            if (message.MessageUrgency != null && message.MessageUrgency.Name != null)
                FormatElement(FieldNames.Urgency.ToString(), message.MessageUrgency.Name);
            if (message.MessageStatus != null)
                FormatElement(FieldNames.Status.ToString(), message.MessageStatus.Name);
            FormatDateNode(FieldNames.ToBeCompletedDate.ToString(), (DateTime)message.DateToBeCompleted);
            if (message.CompletedBy != null)
                FormatName("CompletedBy", message.CompletedBy);
            FormatDateNode(FieldNames.CompletedDate.ToString(), message.DateCompleted);
            if (message.Visit != null)
                FormatDateNode(FieldNames.RelatedVisitDate.ToString(), (DateTime)message.Visit.VisitDate);
            if ( message.AssignedToString != null )
                FormatElement(FieldNames.AssignedTo.ToString(), message.AssignedToString) ;

            // Type-specific HTML followed by any hidden content. When both are empty, no Text
            // element is written.
            string content = GetMessageContentAsHtml(message) + GetHiddenContent(message);
            if (content != null && content.Length > 0)
            {
                // Alternating name and value entries; here they add HTML="true" to the Text
                // element.
                List<String> attrib = new List<string>();
                attrib.Add("HTML");
                attrib.Add("true");
                FormatElement(FieldNames.Text.ToString(), content, attrib);
            }
            FormatMessageTypeSpecificFields(message);
            FormatMessageNotes(message);
            
            if (needMessageElement)
                writer.WriteEndElement();
        }

        /// <summary>
        /// Writes the notes twice. First as a MessageNotes/Collection element with one
        /// CollectionItem per note, oldest first, carrying uid, creation date and, when known, the
        /// creator. Then as a Notes list of flat strings.
        /// </summary>
        private void FormatMessageNotes(Message message)
        {
            if ( message.MessageNoteMessage == null ) return ;

            ArrayList notes = new ArrayList();
            System.Text.StringBuilder concatenatedNote = new System.Text.StringBuilder();
            if (message.MessageNoteMessage != null && message.MessageNoteMessage.Count > 0)
            {
                List<string> attrib = new List<string>();

                writer.WriteStartElement(UnPublishedFields.MessageNotes.ToString());
                writer.WriteStartElement("Collection");
                // Sorted ascending by CreatedDateTime, so the Collection and the Notes list come
                // out in the same oldest-first order.
                foreach (MessageNote note in message.MessageNoteMessage.GetSortedList("CreatedDateTime", SortDirection.Ascending))
                {
                    attrib.Clear();
                    attrib.Add("MessageNoteUid");
                    attrib.Add(note.MessageNoteUid.ToString() );
                    attrib.Add("CreatedDate");
                    attrib.Add(note.CreatedDateTime.ToString(dateFormatNumbersTimeSecs));
                    // The creator is only added when both the uid is set and the related person
                    // loaded.
                    if (note.CreatedByUid != System.Guid.Empty && note.CreatedBy != null)
                    {
                        attrib.Add("CreatedBy");
                        attrib.Add(note.CreatedBy.FullName);
                    }
                    // Note text goes through ExtractRtfString before it is used in either output.
                    string noteText = ExtractRtfString(note.Note);
                    FormatElement("CollectionItem", noteText, attrib);

                    // The builder is reset for each note. Each entry reads "Created By: <name> On:
                    // <date>  <text>", and the name is left blank when no creator is known.
                    concatenatedNote.Length = 0;
                    concatenatedNote.Append("Created By: ");
                    if (note.CreatedByUid != System.Guid.Empty && note.CreatedBy != null)
                        concatenatedNote.Append(note.CreatedBy.FullName);
                    concatenatedNote.Append(" On: ");
                    concatenatedNote.Append(note.CreatedDateTime.ToString(dateFormatNumbersTimeSecs));
                    concatenatedNote.Append("  " + noteText);
                    notes.Add(concatenatedNote.ToString());
                }
                writer.WriteEndElement();
                writer.WriteEndElement();
            }
            // Only reached with entries when the Collection was written, so the two outputs always
            // appear together.
            if (notes.Count > 0)
                FormatElementList(FieldNames.Notes.ToString(), notes);
        }

        /// <summary>
        /// Falls back to an empty string for message types GetMessageTypeObject does not map.
        /// </summary>
        public string GetMessageContentAsHtml(Message message)
        {
            IMessageImpl impl = GetMessageTypeObject(message);

            if (impl != null)
            {
                return impl.GetContentAsHtml();
            }

            return string.Empty;
        }

        /// <summary>
        /// Chooses the type-specific object for a message by comparing its type uid against each
        /// known type in order, and returns the first match. Most branches load a separate record
        /// with the same MessageUid through that type's factory, and FindObject may give null. A
        /// few system types return the message itself. Any other type gives null.
        /// </summary>
        public IMessageImpl GetMessageTypeObject(Message message)
        {
            if (MessageRx.MessageType.Equals(message.MessageTypeUid))
            {
                MessageRxFactory factory = new MessageRxFactory(message.Context);

                return factory.FindObject(message.MessageUid);
            }
            else if (MessageRxRefill.MessageType.Equals(message.MessageTypeUid))
            {
                MessageRxRefillFactory factory = new MessageRxRefillFactory(message.Context);

                return factory.FindObject(message.MessageUid);
            }
            else if (MessageERxRefillRequest.MessageType.Equals(message.MessageTypeUid))
            {
                MessageERxRefillRequestFactory factory = new MessageERxRefillRequestFactory(message.Context);

                return factory.FindObject(message.MessageUid);
            }
            else if (MessageTask.MessageType.Equals(message.MessageType.MessageTypeUid))
            {
                MessageTaskFactory factory = new MessageTaskFactory(message.Context);

                return factory.FindObject(message.MessageUid);
            }
            else if (MessageTC.MessageType.Equals(message.MessageTypeUid))
            {
                MessageTCFactory factory = new MessageTCFactory(message.Context);

                return factory.FindObject(message.MessageUid);
            }
            else if (MessageAN.MessageType.Equals(message.MessageTypeUid))
            {
                MessageANFactory factory = new MessageANFactory(message.Context);

                return factory.FindObject(message.MessageUid);
            }
            else if (MessageAA.MessageType.Equals(message.MessageTypeUid))
            {
                MessageAAFactory factory = new MessageAAFactory(message.Context);

                return factory.FindObject(message.MessageUid);
            }
            else if (MessageHL7.MessageType.Equals(message.MessageTypeUid))
            {
                MessageHL7Factory factory = new MessageHL7Factory(message.Context);

                return factory.FindObject(message.MessageUid);
            }
            else if (MessageClaimError.MessageType.Equals(message.MessageTypeUid))
            {
                MessageClaimErrorFactory factory = new MessageClaimErrorFactory(message.Context);

                return factory.FindObject(message.MessageUid);
            }
            else if (MessageCollection.MessageType.Equals(message.MessageTypeUid))
            {
                MessageCollectionFactory factory = new MessageCollectionFactory(message.Context);

                return factory.FindObject(message.MessageUid);
            }
            else if (MessageSurvey.MessageType.Equals(message.MessageTypeUid))
            {
                MessageSurveyFactory factory = new MessageSurveyFactory(message.Context);

                return factory.FindObject(message.MessageUid);
            }
            else if (MessageInstantMessage.MessageType.Equals(message.MessageTypeUid))
            {
                MessageInstantMessageFactory factory = new MessageInstantMessageFactory(message.Context);

                return factory.FindObject(message.MessageUid);
            }
            else if (SystemGuid.StrikeOutMessageType == message.MessageTypeUid)
            {
                MessageFactory factory = new MessageFactory(message.Context);

                return factory.FindObject(message.MessageUid);
            }
            else if (MessageAuthorization.MessageType.Equals(message.MessageTypeUid))
            {
                MessageAuthorizationFactory factory = new MessageAuthorizationFactory(message.Context);
                return factory.FindObject(message.MessageUid);
            }
            else if (MessageeRxEligibility.MessageType.Equals(message.MessageTypeUid))
            {
                MessageeRxEligibilityFactory factory = new MessageeRxEligibilityFactory(message.Context);
                return factory.FindObject(message.MessageUid);
            }
            else if (MessageeRxMedicationHistory.MessageType.Equals(message.MessageTypeUid))
            {
                MessageeRxMedicationHistoryFactory factory = new MessageeRxMedicationHistoryFactory(message.Context);
                return factory.FindObject(message.MessageUid);
            }
            else if (MessagePatientLabOrder.MessageType.Equals(message.MessageTypeUid))
            {
                MessagePatientLabOrderFactory factory = new MessagePatientLabOrderFactory(message.Context);
                return factory.FindObject(message.MessageUid);
            }
            else if (SystemGuid.AmendmentMessageType == message.MessageTypeUid)
            {
                return message;
            }
            else if (SystemGuid.RxRefillRequestMessageType == message.MessageTypeUid
                || SystemGuid.ChangeRxPriorAuthorizationMessageType == message.MessageTypeUid
                || SystemGuid.ChangeRxMessageType == message.MessageTypeUid
                || SystemGuid.ElectronicTransmissionErrorType == message.MessageTypeUid
                || SystemGuid.FacilityPortalMessageType == message.MessageTypeUid)
            {
                return message;
            }

            return null;
        }

        /// <summary>
        /// Only instant messages have hidden content, their conversation text; it is appended after
        /// the HTML content in the Text element.
        /// </summary>
        private string GetHiddenContent(Message message)
        {
            string text = "";
            
            if (MessageInstantMessage.MessageType.Equals(message.MessageTypeUid))
            {
                return message.MessageInstantMessageMessage.InstantMessage.Conversation;
            }
            return text;
        }

        /// <summary>
        /// Only task messages have extra fields; other types add nothing here.
        /// </summary>
        private void FormatMessageTypeSpecificFields(Message message)
        {
            if (MessageTask.MessageType.Equals(message.MessageType.MessageTypeUid))
            {
                FormatMessageSpecificTaskMessage(message);
            }
        }
        /// <summary>
        /// Loads the task record with the same MessageUid and writes each task field only when its
        /// column is not null.
        /// </summary>
        private void FormatMessageSpecificTaskMessage(Message message)
        {
            MessageTaskFactory factory = new MessageTaskFactory(message.Context);
            MessageTask taskMessage = factory.FindObject(message.MessageUid);
            if (taskMessage != null)
            {
                if (!taskMessage.IsDBNullValue("CPOApproved"))
                    FormatElement(FieldNames.CPOApproved.ToString(), taskMessage.CPOApproved.ToString());
                if (!taskMessage.IsDBNullValue("CPODate"))
                    FormatDateNode(FieldNames.CPODate.ToString(), (DateTime)taskMessage.CPODate);
                if (!taskMessage.IsDBNullValue("CPOMinutes"))
                    FormatElement(FieldNames.CPOMinutes.ToString(), taskMessage.CPOMinutes.ToString());
                if (!taskMessage.IsDBNullValue("CPOProviderUid"))
                {
                    // The provider is written by a nested ProviderContentSource into this same
                    // writer under the "CPO" prefix. It shares the context mode, the context and
                    // the requested field list, so its elements land inside the current Message
                    // element.
                    ProviderContentSource cpo = new ProviderContentSource();
                    cpo.UseContextObjects = this.UseContextObjects;
                    cpo.NestedCall = true;
                    cpo.Load(writer, "CPO", objectContext, requestedFields, taskMessage.CPOProviderUid, null, null); 
                }
            }
        }
        #endregion
   }
}
